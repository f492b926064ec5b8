namespace com.torvinex.unityui
{
    /// <summary>
    /// A UI symbol: a reusable piece of UI whose [UISymbolProperty] and [UISymbolField] members are the values that
    /// each prefab using it sets.
    /// </summary>
    public interface UISymbolic
    {
    }
}
