// Stands in for the Fyber SDK's AdResult: how a shown ad ended (its status, and a message saying whether the
// player watched it to the end). No ad is ever shown here, so none is ever made.
namespace FyberPlugin
{
    public enum AdStatus
    {
        OK,
        Error,
    }

    public class AdResult
    {
        public const string CloseFinished = "CLOSE_FINISHED";
        public const string CloseAborted = "CLOSE_ABORTED";

        private AdResult()
        {
        }

        public AdStatus Status { get; private set; }
        public string Message { get; private set; }
        public AdFormat AdFormat { get; private set; }
    }
}
