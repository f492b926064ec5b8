/*
 * Holds one rank entry of a mission config (an id, a name, a star count and a reward list) and
 * converts it to and from keyed fields. ReadKey is called once per key found in the input and
 * assigns the matching field. Write emits only fields that differ from their initial values, so
 * reading back what Write produced restores the same values.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MissionRankTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue(0)]
        public int starCount;
        public Resource[] Rewards = new Resource[] {};
        public MissionRankTemplate()
        {
        }

        /// <summary>
        /// Keys 1 to 4 here must stay paired with the key numbers in Write. Any other key is
        /// skipped rather than failing the read.
        /// </summary>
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
                    // Read with the Z variant to match WriteZ at key 3 in Write; the two must
                    // change together.
                    starCount = _input.ReadIntZ();
                    break;
                case 4:
                    {
                        Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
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

            if (starCount != 0)
            {
                _output.WriteZ(3, starCount);
            }

            if (Rewards != null)
            {
                _output.Write(4, Rewards);
            }

        }
    }


}
