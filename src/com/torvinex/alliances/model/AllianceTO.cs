/*
 * Carries an alliance's id, type and info over the wire. Write omits an empty id, an UNKNOWN type
 * and a null info, and ReadKey's initial values restore exactly those when the keys are absent.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.model
{
    public class AllianceTO : ProtoItem
    {

        [DefaultValue("")]
        public string id = "";
        [DefaultValue(AllianceType.UNKNOWN)]
        public AllianceType type = AllianceType.UNKNOWN;
        [DefaultValue(null)]
        public AllianceInfoTO info;
        public AllianceTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    // Any number read becomes an AllianceType by cast; only 0 and 1 are named.
                    type = (AllianceType)_input.ReadUint();
                    break;
                case 3:
                    info = (AllianceInfoTO)_input.ReadObject(typeof(AllianceInfoTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            // UNKNOWN is 0, the value a reader keeps when key 2 is missing, so it is not sent.
            if (type != AllianceType.UNKNOWN)
            {
                _output.Write(2, (UInt32)type);
            }

            if (info != null)
            {
                _output.Write(3, info, true);
            }

        }
    }


}
