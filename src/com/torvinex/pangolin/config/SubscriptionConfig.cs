using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SubscriptionConfig : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string playerBuff_id = "";
        public PlayerBuffTemplate playerBuff
        {
            get { return GetDb<GameConfig>().GetPlayerBuffTemplateById(playerBuff_id); }
        }
        public SubscriptionConfig()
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
                    name = _input.ReadString();
                    break;
                case 3:
                    playerBuff_id = _input.ReadString();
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

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }

            if (!string.IsNullOrEmpty(playerBuff_id))
            {
                _output.Write(3, playerBuff_id);
            }

        }
    }


}
