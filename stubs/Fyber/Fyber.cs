// Stands in for the Fyber SDK's Fyber (video ads): set up with the app's id and token, and started.
// There is no ad network here: starting it does nothing, and every ad request answers that no ad is available.
namespace FyberPlugin
{
    public class Fyber
    {
        private Fyber()
        {
        }

        /// <summary>
        /// The app id is dropped here; the Fyber SDK keeps it to start the ad network with.
        /// </summary>
        public static Fyber With(string appId)
        {
            return new Fyber();
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        public void Start()
        {
        }
    }
}
