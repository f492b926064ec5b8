/*
 * Carries the created alliance back under key 1; a response without that key leaves alliance null,
 * and Write emits nothing for a null alliance.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class CreateAllianceResponse : ProtoItem
    {

        [DefaultValue(null)]
        public com.torvinex.alliances.model.AllianceTO alliance;
        public CreateAllianceResponse()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The whole AllianceTO, including its info, is read as one nested object.
                    alliance = (com.torvinex.alliances.model.AllianceTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AllianceTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (alliance != null)
            {
                _output.Write(1, alliance, true);
            }

        }
    }


}
