/*
 * Holds one phase of a tutorial and maps each field to a numbered raksha key from 1 through 15.
 * ReadKey assigns whichever keys arrive and skips the rest, so absent keys leave the field
 * initializers in place. Write emits a key only when its field differs from that initial value,
 * which keeps reader and writer in step. The RaceZoneOverride property resolves the stored id
 * through the GameConfig database, and key 15 nests a TutorialAction object.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class TutorialPhaseTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Title = "";
        [DefaultValue("")]
        public string Content = "";
        [DefaultValue("")]
        public string CharacterSprite = "";
        [DefaultValue("")]
        public string uiPrefab = "";
        [DefaultValue(0f)]
        public float yOffset;
        [DefaultValue(UIStates.None)]
        public UIStates requiredUIState;
        public string[] TutorialObjects = new string[] {};
        [DefaultValue(false)]
        public bool ClickAnywhereToClose;
        [DefaultValue(false)]
        public bool ClickTutorialObjectToClose;
        [DefaultValue(false)]
        public bool ShowRadio;
        [DefaultValue(false)]
        public bool ShowResources;
        [DefaultValue(false)]
        public bool IsCheckpoint;
        [DefaultValue("")]
        public string RaceZoneOverride_id = "";
        [DefaultValue(null)]
        public TutorialAction OnCloseAction;
        /// <summary>
        /// Looks the zone up on every access with no caching, so a change to RaceZoneOverride_id
        /// shows on the next read.
        /// </summary>
        public ZoneTemplate RaceZoneOverride
        {
            get { return GetDb<GameConfig>().GetZoneDatabaseById(RaceZoneOverride_id); }
        }
        public TutorialPhaseTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    Title = _input.ReadString();
                    break;
                case 3:
                    Content = _input.ReadString();
                    break;
                case 4:
                    CharacterSprite = _input.ReadString();
                    break;
                case 5:
                    uiPrefab = _input.ReadString();
                    break;
                case 6:
                    yOffset = _input.ReadFloat();
                    break;
                case 7:
                    requiredUIState = (UIStates)_input.ReadInt();
                    break;
                case 8:
                    // Replaces the whole array; the empty-array initializer survives only when key
                    // 8 never appears.
                    TutorialObjects = _input.ReadStrings();
                    break;
                case 9:
                    ClickAnywhereToClose = _input.ReadBool();
                    break;
                case 10:
                    ClickTutorialObjectToClose = _input.ReadBool();
                    break;
                case 11:
                    ShowRadio = _input.ReadBool();
                    break;
                case 12:
                    ShowResources = _input.ReadBool();
                    break;
                case 13:
                    IsCheckpoint = _input.ReadBool();
                    break;
                case 14:
                    RaceZoneOverride_id = _input.ReadString();
                    break;
                case 15:
                    // The cast throws InvalidCastException if the object read is not a
                    // TutorialAction.
                    OnCloseAction = (TutorialAction)_input.ReadObject(typeof(TutorialAction));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Each test below mirrors the field's initializer: strings skip null or empty, numbers
        /// skip zero, booleans skip false and references skip null. For example, a yOffset of 0f or
        /// -0f is omitted, and on read the missing key 6 leaves yOffset at 0.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(Title))
            {
                _output.Write(2, Title);
            }

            if (!string.IsNullOrEmpty(Content))
            {
                _output.Write(3, Content);
            }

            if (!string.IsNullOrEmpty(CharacterSprite))
            {
                _output.Write(4, CharacterSprite);
            }

            if (!string.IsNullOrEmpty(uiPrefab))
            {
                _output.Write(5, uiPrefab);
            }

            if (yOffset != 0f)
            {
                _output.Write(6, yOffset);
            }

            // Compared with the underlying value 0, so whichever UIStates member has the value 0
            // is never written.
            if (requiredUIState != 0)
            {
                _output.Write(7, (int)requiredUIState);
            }

            // Only a null array is omitted; an empty array is still passed to Write under key 8.
            if (TutorialObjects != null)
            {
                _output.Write(8, TutorialObjects);
            }

            if (ClickAnywhereToClose)
            {
                _output.Write(9, ClickAnywhereToClose);
            }

            if (ClickTutorialObjectToClose)
            {
                _output.Write(10, ClickTutorialObjectToClose);
            }

            if (ShowRadio)
            {
                _output.Write(11, ShowRadio);
            }

            if (ShowResources)
            {
                _output.Write(12, ShowResources);
            }

            if (IsCheckpoint)
            {
                _output.Write(13, IsCheckpoint);
            }

            if (!string.IsNullOrEmpty(RaceZoneOverride_id))
            {
                _output.Write(14, RaceZoneOverride_id);
            }

            if (OnCloseAction != null)
            {
                _output.Write(15, OnCloseAction, true);
            }

        }
    }


}
