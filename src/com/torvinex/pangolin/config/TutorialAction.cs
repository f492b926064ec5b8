/*
 * Serializes tutorial actions whose concrete type is shown by the key that wraps the payload: key
 * 10 holds a StartRaceAction's fields and key 11 an OpenDialogAction's. ReadAndCreate peeks at
 * field headers from a checkpoint to pick the class, rewinds, and then reads the whole object into
 * that instance. Each subclass keeps a private _rwself flag that switches its ReadKey and Write
 * between two levels. At the outer level only the wrapping key is handled; at the nested level the
 * subclass's own field 1 is read or written.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class TutorialAction : RakshaItem, DerivedRakshaItem
    {


        public TutorialAction()
        {
        }

        /// <summary>
        /// Keys 10 and 11 carry nested payloads that are read back into this same instance. For a
        /// base TutorialAction, the inner keys reach the default branch and are skipped.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 10:
                    _input.ReadObject(this);
                    break;
                case 11:
                    _input.ReadObject(this);
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Scans headers only until the first 10 or 11, or a header of 0, and skips every other
        /// field. For input where key 10 wraps {1: "z"}, the scan stops at 10, builds a
        /// StartRaceAction, rewinds to the checkpoint and reads both levels into it.
        /// </summary>
        public static TutorialAction ReadAndCreate(ProtoInput _input)
        {
            ProtoInput.CheckpointItem _chk = _input.StartCheckPoint();
            TutorialAction _ret = null;
            while (_ret == null)
            {
                int _key = _input.ReadFieldHeader();
                if (_key == 0) break;
                switch (_key)
                {
                    case 10:
                        _ret = new StartRaceAction();
                        break;
                    case 11:
                        _ret = new OpenDialogAction();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }

            // If the scan finds no type key before it stops, a base TutorialAction is created, so
            // untyped data still yields an object.
            if (_ret == null)
                _ret = new TutorialAction();
            // Rewinding is needed because the scan has already consumed the type header that the
            // subclass's ReadKey uses to enter its nested level.
            _input.RestoreCheckpoint(_chk);
            _input.ReadObject(_ret);
            return _ret;
        }

        /// <summary>
        /// Writes nothing, so a base instance serializes as an empty object and reads back as a
        /// base instance through ReadAndCreate.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
        }
    }


    public class StartRaceAction : TutorialAction
    {


        [DefaultValue("")]
        public string zoneTemplate_id = "";
        public ZoneTemplate zoneTemplate
        {
            get { return GetDb<GameConfig>().GetZoneDatabaseById(zoneTemplate_id); }
        }
        public StartRaceAction()
        {
        }

        /// <summary>
        /// False while the outer object is handled and true while the nested key-10 payload is read
        /// or written. It is reset after each nested call so the next outer key dispatches to the
        /// outer branch.
        /// </summary>
        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        zoneTemplate_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 10)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        /// <summary>
        /// Even with an empty zoneTemplate_id the key-10 wrapper is still written, which is what
        /// lets ReadAndCreate recover the subclass.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(10, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(zoneTemplate_id))
                {
                    _output.Write(1, zoneTemplate_id);
                }

            }
        }
    }


    public class OpenDialogAction : TutorialAction
    {


        [DefaultValue("")]
        public string uiDialog = "";
        public OpenDialogAction()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        uiDialog = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 11)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        /// <summary>
        /// Mirrors StartRaceAction's Write with key 11 as the wrapper, so an empty uiDialog still
        /// produces the type marker.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(11, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(uiDialog))
                {
                    _output.Write(1, uiDialog);
                }

            }
        }
    }


}
