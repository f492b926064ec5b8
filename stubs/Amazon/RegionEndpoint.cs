// Stands in for the AWS SDK's RegionEndpoint (Amazon): the AWS region a client talks to, by its system name.
namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }
    }
}
