// Stands in for the Fyber SDK's Ad: an ad that is ready to be shown. None is ever available here.
namespace FyberPlugin
{
    public class Ad
    {
        private Ad()
        {
        }

        public AdFormat AdFormat { get; private set; }

        public void Start()
        {
        }
    }
}
