/*
 * Carries the result of starting a purchase as one enum under key 1, read with ReadUint and
 * written back cast to UInt32.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class StartPurchaseResp : ProtoItem
    {

        [DefaultValue(StartPurchaseResult.Unknown)]
        public StartPurchaseResult result = StartPurchaseResult.Unknown;
        public StartPurchaseResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    result = (StartPurchaseResult)_input.ReadUint();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // The result is left out when Unknown, which is also the initializer the reader keeps
            // when key 1 is missing.
            if (result != StartPurchaseResult.Unknown)
            {
                _output.Write(1, (UInt32)result);
            }

        }
    }


}
