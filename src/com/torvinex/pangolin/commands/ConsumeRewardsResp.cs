/*
 * Holds a list of reward-consumption results as a keyed message: ReadKey fills the array from key
 * 1, and Write emits it back under the same key.
 */
using raksha;




namespace com.torvinex.pangolin.commands
{
    public class ConsumeRewardsResp : ProtoItem
    {

        public ConsumeRewardResult[] results = new ConsumeRewardResult[] {};
        public ConsumeRewardsResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        results = (ConsumeRewardResult[])_input.ReadObjects(typeof(ConsumeRewardResult));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // The field starts as an empty array, so it is written even when it holds no results;
            // only a null array is left out.
            if (results != null)
            {
                _output.Write(1, results);
            }

        }
    }


}
