/*
 * A message with no fields: reading skips every key and writing emits nothing, so a header read
 * this way carries no data.
 */
using raksha;




namespace com.torvinex.cms
{
    public class BatchRequestHeader : ProtoItem
    {

        public BatchRequestHeader()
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
