namespace com.torvinex.unityui
{
    /// <summary>
    /// Where a transition is: off the screen, covering it, or on its way between the two.
    /// </summary>
    public enum SAUITranstionState
    {
        OUT,
        FADING_IN,
        IN,
        FADING_OUT
    }
}
