/*
 * Holds alliance settings (a creation cost and two cache timing values) read from keys 1 to 3 and
 * written back only when set. It derives from RakshaItem but uses the same ReadKey and Write pair
 * as the command messages.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class AllianceConfig : RakshaItem
    {


        [DefaultValue(null)]
        public Resource createAllianceCost;
        /// <summary>
        /// Both cache values default to 0 and are read and written with the Z methods; a value of 0
        /// is never sent, so 0 and absence read back the same.
        /// </summary>
        [DefaultValue(0)]
        public int allianceCacheMaximumAge;
        [DefaultValue(0)]
        public int allianceCacheMinimumRefresh;
        public AllianceConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    createAllianceCost = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 2:
                    allianceCacheMaximumAge = _input.ReadIntZ();
                    break;
                case 3:
                    allianceCacheMinimumRefresh = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (createAllianceCost != null)
            {
                _output.Write(1, createAllianceCost, true);
            }

            if (allianceCacheMaximumAge != 0)
            {
                _output.WriteZ(2, allianceCacheMaximumAge);
            }

            if (allianceCacheMinimumRefresh != 0)
            {
                _output.WriteZ(3, allianceCacheMinimumRefresh);
            }

        }
    }


}
