// Stands in for the AWS SDK's Kinesis Firehose client (Amazon.KinesisFirehose), signed in through a Cognito
// identity pool: it accepts records for a delivery stream and drops them. Nothing is sent anywhere.
using System.Collections.Generic;

namespace Amazon.KinesisFirehose
{
    public class AmazonKinesisFirehoseClient
    {
        public AmazonKinesisFirehoseClient(string identityPoolId, RegionEndpoint region)
        {
        }

        public void PutRecordBatch(string deliveryStreamName, IList<string> records)
        {
        }
    }
}
