/*
 * Asks for a number of alliances, sent as count under key 1; a count of 0 is not written and reads
 * back as 0.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class GetABunchOfAlliancesRequest : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 count;
        public GetABunchOfAlliancesRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Read with ReadIntZ to match WriteZ in Write; the two must stay paired.
                    count = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (count != 0)
            {
                _output.WriteZ(1, count);
            }

        }
    }


}
