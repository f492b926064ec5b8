/*
 * Lists loading screens, each of which carries only a prefab string, and serializes both levels
 * through RakshaItem's keyed stream. The config writes its array under key 1, and each
 * LoadingScreen writes its prefab under key 1 of its own nested record.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LoadingScreenConfig : RakshaItem
    {


        public LoadingScreen[] LoadingScreens = new LoadingScreen[] {};
        public LoadingScreenConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    LoadingScreens = (LoadingScreen[])_input.ReadObjects(typeof(LoadingScreen));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // The array is written whenever it is not null, even when it is empty; a config that
            // never saw key 1 keeps its empty initial array.
            if (LoadingScreens != null)
            {
                _output.Write(1, LoadingScreens);
            }

        }
    }

    public class LoadingScreen : RakshaItem
    {

        [DefaultValue("")]
        public string prefab = "";
        public LoadingScreen()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    prefab = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // An empty prefab is left out, and a reader then keeps the empty-string initializer.
            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(1, prefab);
            }

        }
    }


}
