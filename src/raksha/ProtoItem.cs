using System;

namespace raksha
{
    /// <summary>
    /// Base of every generated message: reads itself field by field through ReadKey and writes itself through Write.
    /// </summary>
    public abstract class ProtoItem
    {
        protected abstract void ReadKey(int _key, ProtoInput _input);

        public abstract void Write(ProtoOutput _output);

        /// <summary>Reads fields up to the end of the current item.</summary>
        internal void ReadFields(ProtoInput _input)
        {
            int key;
            while ((key = _input.ReadFieldHeader()) != 0)
            {
                ReadKey(key, _input);
            }
        }

        public byte[] ToBytes()
        {
            return ProtoOutput.ToBytes(this);
        }

        /// <summary>A copy of this item, written to bytes and read back into a new item of the same type.</summary>
        public ProtoItem DeepCopy()
        {
            var copy = (ProtoItem)Activator.CreateInstance(GetType());
            copy.ReadFields(new ProtoInput(ToBytes()));
            return copy;
        }

        public static T FromBytes<T>(byte[] bytes, Func<ProtoInput, T> create = null) where T : ProtoItem
        {
            return ProtoInput.FromBytes(bytes, create);
        }
    }
}
