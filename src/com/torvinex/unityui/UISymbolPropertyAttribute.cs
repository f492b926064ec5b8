using System;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A property of a symbol that each use of the symbol sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UISymbolPropertyAttribute : Attribute
    {
    }
}
