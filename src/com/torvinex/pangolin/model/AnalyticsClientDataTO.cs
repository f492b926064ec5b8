/*
 * Wraps a single analytics string, playerLocalId, under key 1; ReadKey sends every other key to
 * Skip.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class AnalyticsClientDataTO : ProtoItem
    {

        [DefaultValue("")]
        public string playerLocalId = "";
        public AnalyticsClientDataTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    playerLocalId = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// A null playerLocalId is treated like an empty one and not written, so it reads back as
        /// the empty string.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(playerLocalId))
            {
                _output.Write(1, playerLocalId);
            }

        }
    }


}
