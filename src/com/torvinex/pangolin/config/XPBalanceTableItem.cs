/*
 * One row of an XP balance table, pairing a level differential with an XP modifier; ReadKey and
 * Write move these as keys 1 and 2, omitting a differential of 0 and a modifier of 1.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class XPBalanceTableItem : RakshaItem
    {


        [DefaultValue(0)]
        public int levelDifferential;
        /// <summary>
        /// Starts at 1, so a row missing key 2 reads back with a modifier of 1, not 0.
        /// </summary>
        [DefaultValue(1f)]
        public float xpModifier = 1f;
        public XPBalanceTableItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    levelDifferential = _input.ReadIntZ();
                    break;
                case 2:
                    xpModifier = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (levelDifferential != 0)
            {
                _output.WriteZ(1, levelDifferential);
            }

            if (xpModifier != 1f)
            {
                _output.Write(2, xpModifier);
            }

        }
    }


}
