using System;

/// <summary>
/// A field that matters only while another field of its object holds the given value (for a flags enum, any of
/// the given flags): the editor shows it only then.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ValueContextAttribute : Attribute
{
    /// <summary>
    /// Takes the value's own type, so the value must not be null here.
    /// </summary>
    public ValueContextAttribute(string field, object value)
        : this(field, value.GetType(), value)
    {
    }

    /// <summary>
    /// Gives the type outright, for a null value or one whose type differs from the field's.
    /// </summary>
    public ValueContextAttribute(string field, Type type, object value)
    {
        Field = field;
        Type = type;
        Value = value;
    }

    public string Field { get; private set; }

    public Type Type { get; private set; }

    public object Value { get; private set; }
}
