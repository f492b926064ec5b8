using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LoadingScreenConfig : RakshaItem
    {


        public string[] LoadingScreens = new string[] {};
        public LoadingScreenConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    LoadingScreens = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (LoadingScreens != null)
            {
                _output.Write(1, LoadingScreens);
            }

        }
    }


}
