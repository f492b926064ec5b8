/*
 * Carries an alliance's name and description over the wire. ReadKey fills fields by key, Write
 * emits only non-empty strings, and ReadAndCreate looks ahead for key 10 to choose between this
 * class and the Pangolin subtype before reading the whole message.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.model
{
    public class AllianceInfoTO : RakshaItem, DerivedRakshaItem
    {


        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string description = "";
        public AllianceInfoTO()
        {
        }

        public AllianceInfoTO(RakshaRoot root) : base(root)
        {
        }
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    name = _input.ReadString();
                    break;
                case 2:
                    description = _input.ReadString();
                    break;
                // Key 10 holds a nested message whose fields are read into this same object, so
                // they merge with or overwrite keys 1 and 2.
                case 10:
                    _input.ReadObject(this);
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public static AllianceInfoTO ReadAndCreate(ProtoInput _input)
        {
            // The checkpoint lets the scan below look ahead and then rewind, so the chosen type
            // reads the message from its start.
            ProtoInput.CheckpointItem _chk = _input.StartCheckPoint();
            AllianceInfoTO _ret = null;
            // Skips every field until key 10 or the end (header 0); for example keys 1, 2, 10 give
            // the Pangolin type, while keys 1 and 2 alone give this class.
            while (_ret == null)
            {
                int _key = _input.ReadFieldHeader();
                if (_key == 0) break;
                switch (_key)
                {
                    case 10:
                        _ret = new com.torvinex.pangolin.model.PangolinAllianceInfoTO();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            
            if (_ret == null)
                _ret = new AllianceInfoTO();
            _input.RestoreCheckpoint(_chk);
            _input.ReadObject(_ret);
            return _ret;
        }

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(1, name);
            }

            if (!string.IsNullOrEmpty(description))
            {
                _output.Write(2, description);
            }


        }
    }


}
