/*
 * Adds a nested block of its own to AlliancePlayerTO under key 10; the block holds no fields.
 * Every other key is read and written by the base class.
 */
using raksha;




namespace com.torvinex.pangolin.model
{
    public class PangolinAlliancePlayerTO : com.torvinex.alliances.model.AlliancePlayerTO
    {


        public PangolinAlliancePlayerTO()
        {
        }

        public PangolinAlliancePlayerTO(RakshaRoot root) : base(root)
        {
        }
        /// <summary>
        /// True only while the key 10 block is being read or written into this same object. While
        /// it is set, the inner ReadKey skips every key and the inner Write writes nothing, which
        /// stops the recursion.
        /// </summary>
        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 10)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(10, this, true);
                _rwself = false;
            }
            else
            {
            }
        }
    }


}
