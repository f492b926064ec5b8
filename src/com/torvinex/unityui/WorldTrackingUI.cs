namespace com.torvinex.unityui
{
    /// <summary>
    /// A world tracker that can let go of its target and stay where it last saw it (a score left where a vehicle died).
    /// </summary>
    public class WorldTrackingUI : SAUIWorldTracker
    {
        public void LoseTracking()
        {
            UpdateTracking();
            Target = null;
        }
    }
}
