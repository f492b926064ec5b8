/*
 * Carries the returned alliances as an array under key 1. The array starts empty rather than null,
 * so a response without key 1 still gives callers an empty array to iterate.
 */
using raksha;




namespace com.torvinex.alliances.rpc
{
    public class GetABunchOfAlliancesResponse : ProtoItem
    {

        public com.torvinex.alliances.model.AllianceTO[] alliance = new com.torvinex.alliances.model.AllianceTO[] {};
        public GetABunchOfAlliancesResponse()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        // The field is assigned, not appended to, with whatever ReadObjects
                        // returns.
                        alliance = (com.torvinex.alliances.model.AllianceTO[])_input.ReadObjects(typeof(com.torvinex.alliances.model.AllianceTO));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (alliance != null)
            {
                _output.Write(1, alliance);
            }

        }
    }


}
