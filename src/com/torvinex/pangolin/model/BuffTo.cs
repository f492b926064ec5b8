using raksha;




namespace com.torvinex.pangolin.model
{
    public class BuffTo : ProtoItem
    {

        public enum TimeMode
        {
            Timed = 0,
            Infinite = 1
        }

        public BuffTo()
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
