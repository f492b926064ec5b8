/*
 * Upgrade links for each platform, sent nested in ServerClientMessageHeader.newversion. Each link
 * is a string under its own key, and other keys are skipped. A link that never arrives stays
 * empty.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.network.proto
{
    public class VersionInfoTO : ProtoItem
    {

        [DefaultValue("")]
        public string appleUpgradeUrl = "";
        [DefaultValue("")]
        public string androidUpgradeUrl = "";
        public VersionInfoTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    appleUpgradeUrl = _input.ReadString();
                    break;
                case 2:
                    androidUpgradeUrl = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Empty links are left out, and a reader then keeps the empty initial value.
            if (!string.IsNullOrEmpty(appleUpgradeUrl))
            {
                _output.Write(1, appleUpgradeUrl);
            }

            if (!string.IsNullOrEmpty(androidUpgradeUrl))
            {
                _output.Write(2, androidUpgradeUrl);
            }

        }
    }


}
