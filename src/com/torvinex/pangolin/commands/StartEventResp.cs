/*
 * Reports the outcome of starting an event as one enum under key 1, sent as an unsigned integer.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class StartEventResp : ProtoItem
    {

        [DefaultValue(StartEventResult.Unknown)]
        public StartEventResult result = StartEventResult.Unknown;
        public StartEventResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    result = (StartEventResult)_input.ReadUint();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Unknown is both the initializer and the omitted value, so a response carrying only
            // Unknown has no key and reads back as Unknown.
            if (result != StartEventResult.Unknown)
            {
                _output.Write(1, (UInt32)result);
            }

        }
    }


}
