using System;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A field of a symbol that each use of the symbol sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UISymbolFieldAttribute : Attribute
    {
    }
}
