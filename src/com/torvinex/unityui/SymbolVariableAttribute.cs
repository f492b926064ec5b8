using System;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A field through which a use of the symbol may stand its own object in for one of the symbol's parts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SymbolVariableAttribute : Attribute
    {
    }
}
