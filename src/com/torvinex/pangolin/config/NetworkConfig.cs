/*
 * Holds two purchase timeouts and a profile-send interval, moved to and from keyed fields 1 to 3.
 * Each value is left out of the output when it is zero and stays zero when its key is absent, so
 * every missing setting takes the value zero.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class NetworkConfig : RakshaItem
    {


        [DefaultValue(0)]
        public int StartPurchaseTimeout;
        [DefaultValue(0)]
        public int ConsumePurchaseTimeout;
        [DefaultValue(0f)]
        public float ProfileSendNominalInterval;
        public NetworkConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The int timeouts use the ReadIntZ and WriteZ pair, while the float interval
                    // at key 3 uses plain ReadFloat and Write. Keep each pair matched when
                    // changing either side.
                    StartPurchaseTimeout = _input.ReadIntZ();
                    break;
                case 2:
                    ConsumePurchaseTimeout = _input.ReadIntZ();
                    break;
                case 3:
                    ProfileSendNominalInterval = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (StartPurchaseTimeout != 0)
            {
                _output.WriteZ(1, StartPurchaseTimeout);
            }

            if (ConsumePurchaseTimeout != 0)
            {
                _output.WriteZ(2, ConsumePurchaseTimeout);
            }

            if (ProfileSendNominalInterval != 0f)
            {
                _output.Write(3, ProfileSendNominalInterval);
            }

        }
    }


}
