namespace CrashLogging
{
    /// <summary>
    /// What the analytics session asks of the application: the device it runs on and whether events may be sent now.
    /// </summary>
    public abstract class BaseApplicationAnalytics
    {
        public abstract float GetScreenDpi();
        public abstract string GetAppVersion();
        public abstract bool ShouldSendAnalytics();
        public abstract string GetLanguageID();
        public abstract string GetRegion();
    }
}
