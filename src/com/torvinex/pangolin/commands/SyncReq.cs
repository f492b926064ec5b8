/*
 * Sends three strings (deviceCinta, client version and language) as keys 1 to 3; ReadKey assigns
 * each by key, and Write emits only the non-empty ones.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class SyncReq : ProtoItem
    {

        /// <summary>
        /// Initialized to "" so that a field whose key is absent on read is never null.
        /// </summary>
        [DefaultValue("")]
        public string deviceCinta = "";
        [DefaultValue("")]
        public string clientVersion = "";
        [DefaultValue("")]
        public string language = "";
        public SyncReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    deviceCinta = _input.ReadString();
                    break;
                case 2:
                    clientVersion = _input.ReadString();
                    break;
                case 3:
                    language = _input.ReadString();
                    break;
                // Unrecognized keys are skipped, so keys beyond 3 are dropped on read and never
                // written back.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(deviceCinta))
            {
                _output.Write(1, deviceCinta);
            }

            if (!string.IsNullOrEmpty(clientVersion))
            {
                _output.Write(2, clientVersion);
            }

            if (!string.IsNullOrEmpty(language))
            {
                _output.Write(3, language);
            }

        }
    }


}
