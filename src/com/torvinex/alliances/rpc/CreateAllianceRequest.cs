/*
 * Carries what the client sends to create an alliance: its type, its info and a player. Each field
 * is written only when set, and the reader keeps UNKNOWN or null for any missing key.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class CreateAllianceRequest : ProtoItem
    {

        /// <summary>
        /// UNKNOWN is the default, so a request left at it sends no key 1 at all.
        /// </summary>
        [DefaultValue(com.torvinex.alliances.model.AllianceType.UNKNOWN)]
        public com.torvinex.alliances.model.AllianceType type = com.torvinex.alliances.model.AllianceType.UNKNOWN;
        [DefaultValue(null)]
        public com.torvinex.alliances.model.AllianceInfoTO info;
        [DefaultValue(null)]
        public com.torvinex.alliances.model.AlliancePlayerTO player;
        public CreateAllianceRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    type = (com.torvinex.alliances.model.AllianceType)_input.ReadUint();
                    break;
                case 2:
                    // Key 2 here is the info, not the type, so key numbers differ from AllianceTO,
                    // where type is key 2 and info key 3.
                    info = (com.torvinex.alliances.model.AllianceInfoTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AllianceInfoTO));
                    break;
                case 3:
                    player = (com.torvinex.alliances.model.AlliancePlayerTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AlliancePlayerTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (type != com.torvinex.alliances.model.AllianceType.UNKNOWN)
            {
                _output.Write(1, (UInt32)type);
            }

            if (info != null)
            {
                _output.Write(2, info, true);
            }

            // Written under key 3, which ReadKey reads back as an AlliancePlayerTO.
            if (player != null)
            {
                _output.Write(3, player, true);
            }

        }
    }


}
