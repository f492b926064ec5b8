namespace com.torvinex.unityui
{
    /// <summary>
    /// A symbol that shows a preview of itself again when its values are edited in place.
    /// </summary>
    public interface UISymbolLiveUpdatable
    {
        void OnSymbolUpdated();
    }
}
