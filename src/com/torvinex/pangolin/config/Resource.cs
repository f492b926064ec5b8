/*
 * Pairs a ResourceType with an integer amount and serializes them as keys 1 and 2.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class Resource : RakshaItem
    {


        [DefaultValue(ResourceType.NA)]
        public ResourceType type;
        [DefaultValue(0)]
        public int amount;
        public Resource()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Any integer read is cast to the enum, including values that are not declared
                    // members, because C# enum casts are unchecked.
                    type = (ResourceType)_input.ReadInt();
                    break;
                case 2:
                    amount = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // A new instance starts with an underlying value of 0, so that value is left out and
            // comes back unchanged on read.
            if (type != 0)
            {
                _output.Write(1, (int)type);
            }

            if (amount != 0)
            {
                _output.WriteZ(2, amount);
            }

        }
    }


}
