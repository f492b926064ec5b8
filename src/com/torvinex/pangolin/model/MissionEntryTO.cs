/*
 * Tracks one mission entry: the Mission id, Start and Current values, and the Active, Complete,
 * Resolved and IsNew flags, under keys 1 to 7. Write leaves out an empty id, zero numbers and
 * false flags. Each of those matches the field's starting value, so a flag cleared to false reads
 * back as false.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class MissionEntryTO : ProtoItem
    {

        [DefaultValue("")]
        public string Mission = "";
        /// <summary>
        /// Start and Current are paired as ReadLongZ on read and WriteZ on write; a change to
        /// either side must be matched on the other.
        /// </summary>
        [DefaultValue(0L)]
        public Int64 Start;
        [DefaultValue(0L)]
        public Int64 Current;
        [DefaultValue(false)]
        public bool Active;
        [DefaultValue(false)]
        public bool Complete;
        [DefaultValue(false)]
        public bool Resolved;
        [DefaultValue(false)]
        public bool IsNew;
        public MissionEntryTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Mission = _input.ReadString();
                    break;
                case 2:
                    Start = _input.ReadLongZ();
                    break;
                case 3:
                    Current = _input.ReadLongZ();
                    break;
                case 4:
                    Active = _input.ReadBool();
                    break;
                case 5:
                    Complete = _input.ReadBool();
                    break;
                case 6:
                    Resolved = _input.ReadBool();
                    break;
                case 7:
                    IsNew = _input.ReadBool();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(Mission))
            {
                _output.Write(1, Mission);
            }

            if (Start != 0)
            {
                _output.WriteZ(2, Start);
            }

            if (Current != 0)
            {
                _output.WriteZ(3, Current);
            }

            // Each flag is written only when true. For example, an entry with Active true and the
            // other three flags false writes key 4 and no other flag key.
            if (Active)
            {
                _output.Write(4, Active);
            }

            if (Complete)
            {
                _output.Write(5, Complete);
            }

            if (Resolved)
            {
                _output.Write(6, Resolved);
            }

            if (IsNew)
            {
                _output.Write(7, IsNew);
            }

        }
    }


}
