/*
 * Tracks one event entry: the ActiveEvent id, its state, the mission in progress and the ids of
 * completed missions, under keys 1 to 4. Write leaves out an empty id, the Inactive state and a
 * null mission, each of which matches the field's starting value.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class EventEntryTO : ProtoItem
    {

        [DefaultValue("")]
        public string ActiveEvent = "";
        [DefaultValue(EventStateType.Inactive)]
        public EventStateType EventState = EventStateType.Inactive;
        [DefaultValue(null)]
        public MissionEntryTO ActiveMission;
        public string[] CompletedMissions = new string[] {};
        public EventEntryTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    ActiveEvent = _input.ReadString();
                    break;
                case 2:
                    // Read as an unsigned int and cast to EventStateType without a range check,
                    // matching the UInt32 cast in Write.
                    EventState = (EventStateType)_input.ReadUint();
                    break;
                case 3:
                    ActiveMission = (MissionEntryTO)_input.ReadObject(typeof(MissionEntryTO));
                    break;
                case 4:
                    // ReadStrings replaces the whole CompletedMissions array; Write sends it
                    // whenever it is not null, so an empty list is still written.
                    CompletedMissions = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(ActiveEvent))
            {
                _output.Write(1, ActiveEvent);
            }

            if (EventState != EventStateType.Inactive)
            {
                _output.Write(2, (UInt32)EventState);
            }

            if (ActiveMission != null)
            {
                _output.Write(3, ActiveMission, true);
            }

            if (CompletedMissions != null)
            {
                _output.Write(4, CompletedMissions);
            }

        }
    }


}
