/*
 * Outcome of consuming one reward, keyed by its reward id. Fields missing from the input keep
 * their initial values, and Write omits any field still at those values.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class ConsumeRewardResult : ProtoItem
    {

        [DefaultValue("")]
        public string rewardId = "";
        /// <summary>
        /// Unknown is the default on both sides: omitted by Write, and kept when key 2 is absent.
        /// </summary>
        [DefaultValue(ConsumeRewardResultStatus.Unknown)]
        public ConsumeRewardResultStatus result = ConsumeRewardResultStatus.Unknown;
        public ConsumeRewardResult()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    rewardId = _input.ReadString();
                    break;
                case 2:
                    // Any unsigned number is cast, named or not.
                    result = (ConsumeRewardResultStatus)_input.ReadUint();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(rewardId))
            {
                _output.Write(1, rewardId);
            }

            if (result != ConsumeRewardResultStatus.Unknown)
            {
                _output.Write(2, (UInt32)result);
            }

        }
    }


}
