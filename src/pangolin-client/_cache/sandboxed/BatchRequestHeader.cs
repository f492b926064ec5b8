/*
 * Reads and writes the header sent with a batch request: the game and language content versions
 * under keys 1 and 2, and the client's time in milliseconds under key 3. Unknown keys are skipped
 * on read.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class BatchRequestHeader : ProtoItem
    {

        [DefaultValue("")]
        public string gameContentVersion = "";
        [DefaultValue("")]
        public string langContentVersion = "";
        [DefaultValue(0L)]
        public Int64 clientUtcTimeMs;
        public BatchRequestHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    gameContentVersion = _input.ReadString();
                    break;
                case 2:
                    langContentVersion = _input.ReadString();
                    break;
                case 3:
                    // ReadLongZ here pairs with WriteZ in Write, so both directions use the same
                    // number encoding.
                    clientUtcTimeMs = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Default values are left out: empty versions and a zero time are not written, and they
        /// read back as the initializers' defaults.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(gameContentVersion))
            {
                _output.Write(1, gameContentVersion);
            }

            if (!string.IsNullOrEmpty(langContentVersion))
            {
                _output.Write(2, langContentVersion);
            }

            if (clientUtcTimeMs != 0)
            {
                _output.WriteZ(3, clientUtcTimeMs);
            }

        }
    }


}
