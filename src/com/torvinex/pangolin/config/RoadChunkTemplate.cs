/*
 * Holds one road chunk entry (a prefab name, length, position and weighting) and converts it to
 * and from the keyed form of RakshaItem. ReadKey is called once per key found in the input and
 * sets the matching field. Write emits only the fields that differ from their initial values, so
 * an entry with all defaults writes nothing.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class RoadChunkTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue(0f)]
        public float length;
        [DefaultValue(0f)]
        public float position;
        /// <summary>
        /// weighting starts at 1f and Write skips 1f, so a reader that never sees key 4 keeps 1f.
        /// The initializer and that check must change together.
        /// </summary>
        [DefaultValue(1f)]
        public float weighting = 1f;
        public RoadChunkTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    prefab = _input.ReadString();
                    break;
                case 2:
                    length = _input.ReadFloat();
                    break;
                case 3:
                    position = _input.ReadFloat();
                    break;
                case 4:
                    weighting = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(1, prefab);
            }

            if (length != 0f)
            {
                _output.Write(2, length);
            }

            if (position != 0f)
            {
                _output.Write(3, position);
            }

            if (weighting != 1f)
            {
                _output.Write(4, weighting);
            }

        }
    }


}
