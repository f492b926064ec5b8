/*
 * Describes an onboarding flow: an id, stat conditions and an ordered list of tutorial phase ids,
 * kept as keys 1 to 3. tutorialPhases maps those ids to TutorialPhaseTemplate objects through the
 * GameConfig database.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class OnboardingFlowTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        public StatCondition[] conditions = new StatCondition[] {};
        public string[] tutorialPhases_id = new string[] {};
        /// <summary>
        /// Builds a new array on each get by calling GetTutorialPhaseDatabaseById for each id, one
        /// element per id in the same order. For example, ids "a" and "b" give a two-element array
        /// of their two lookups.
        /// </summary>
        public TutorialPhaseTemplate[] tutorialPhases
        {
            get { return System.Array.ConvertAll(tutorialPhases_id, GetDb<GameConfig>().GetTutorialPhaseDatabaseById); }
        }
        public OnboardingFlowTemplate()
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
                    {
                        conditions = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
                        break;
                    }
                case 3:
                    // The whole string list is read at once and replaces the field.
                    tutorialPhases_id = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (conditions != null)
            {
                _output.Write(2, conditions);
            }

            if (tutorialPhases_id != null)
            {
                _output.Write(3, tutorialPhases_id);
            }

        }
    }


}
