/*
 * Carries the client's ConfigInfo and the player's registration time in milliseconds. A null
 * client or a time of 0, which CMSManager sends when no registration source is set, is left out
 * and reads back as null or 0.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.cms
{
    public class GetConfigReq : ProtoItem
    {

        [DefaultValue(null)]
        public ConfigInfo client;
        [DefaultValue(0L)]
        public Int64 registrationDateMs;
        public GetConfigReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    client = (ConfigInfo)_input.ReadObject(typeof(ConfigInfo));
                    break;
                case 2:
                    // ReadLongZ pairs with WriteZ below; changing one without the other misreads
                    // the value.
                    registrationDateMs = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (client != null)
            {
                _output.Write(1, client, true);
            }

            if (registrationDateMs != 0)
            {
                _output.WriteZ(2, registrationDateMs);
            }

        }
    }


}
