/*
 * A request with no fields: Write emits nothing and ReadKey skips every key, so the message body
 * is always empty.
 */
using raksha;




namespace com.torvinex.alliances.rpc
{
    public class GetAllianceMembershipRequest : ProtoItem
    {

        public GetAllianceMembershipRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
        }
    }


}
