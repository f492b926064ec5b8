/*
 * Carries a join request: the alliance id under key 1 and the player under key 2. Write skips an
 * empty id and a null player, and ReadKey leaves them at those values when the keys are missing.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class JoinAllianceRequest : ProtoItem
    {

        [DefaultValue("")]
        public string allianceId = "";
        /// <summary>
        /// Defaults to null, so a request built without a player sends only the id.
        /// </summary>
        [DefaultValue(null)]
        public com.torvinex.alliances.model.AlliancePlayerTO player;
        public JoinAllianceRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    allianceId = _input.ReadString();
                    break;
                case 2:
                    player = (com.torvinex.alliances.model.AlliancePlayerTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AlliancePlayerTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(allianceId))
            {
                _output.Write(1, allianceId);
            }

            if (player != null)
            {
                _output.Write(2, player, true);
            }

        }
    }


}
