/*
 * Carries a player's clide and name over the wire. Write sends only non-empty strings, ReadKey
 * maps keys 1 and 2 and merges a nested key-10 message into the same object, and ReadAndCreate
 * looks ahead for key 10 to decide whether to build the Pangolin subtype or this class.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.model
{
    public class AlliancePlayerTO : RakshaItem, DerivedRakshaItem
    {


        [DefaultValue("")]
        public string clide = "";
        [DefaultValue("")]
        public string name = "";
        public AlliancePlayerTO()
        {
        }

        public AlliancePlayerTO(RakshaRoot root) : base(root)
        {
        }
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    clide = _input.ReadString();
                    break;
                case 2:
                    name = _input.ReadString();
                    break;
                case 10:
                    // Reading into this, not a new object, lets the key-10 block's fields
                    // overwrite or add to the ones already read.
                    _input.ReadObject(this);
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public static AlliancePlayerTO ReadAndCreate(ProtoInput _input)
        {
            // Saved so the input can be rewound after the look-ahead scan below consumes fields.
            ProtoInput.CheckpointItem _chk = _input.StartCheckPoint();
            AlliancePlayerTO _ret = null;
            while (_ret == null)
            {
                int _key = _input.ReadFieldHeader();
                if (_key == 0) break;
                switch (_key)
                {
                    case 10:
                        _ret = new com.torvinex.pangolin.model.PangolinAlliancePlayerTO();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            
            // Reached when no key 10 came before the end; for example keys 1 and 2 only give a
            // plain AlliancePlayerTO.
            if (_ret == null)
                _ret = new AlliancePlayerTO();
            _input.RestoreCheckpoint(_chk);
            _input.ReadObject(_ret);
            return _ret;
        }

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(clide))
            {
                _output.Write(1, clide);
            }

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }


        }
    }


}
