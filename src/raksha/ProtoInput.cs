/*
 * Walks a byte buffer with a position and a limit, where the limit marks the end of the item being
 * read. ReadFieldHeader returns each field's number and records its wire type; the caller then
 * reads the value with the matching Read method or calls Skip. Nested items and arrays are read
 * between PushLimit and PopLimit. PopLimit jumps to the nested end, so a reader that stops early
 * still resumes at the next field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace raksha
{
    /// <summary>
    /// Reads the raksha wire format that ProtoOutput writes. Each nested item is read within the bounds of its length;
    /// fields that a reader does not know are skipped by their wire type.
    /// </summary>
    public class ProtoInput
    {
        /// <summary>
        /// Saves position, wire type and the pending-length flag. The limit is not saved, so
        /// restore the checkpoint while the same item is being read.
        /// </summary>
        public class CheckpointItem
        {
            internal int position;
            internal int wireType;
            internal bool pendingLength;
        }

        private readonly byte[] _buffer;
        private int _position;
        /// <summary>
        /// Exclusive end of the item being read; it is narrowed for each nested item.
        /// </summary>
        private int _limit;
        /// <summary>
        /// Wire type from the last field header; Skip uses it to know how much to pass over.
        /// </summary>
        private int _wireType;
        // set after a length-delimited field's header, until its length has been read
        private bool _pendingLength;

        public ProtoInput(byte[] buffer)
        {
            // Null input reads as empty, so the first ReadFieldHeader returns 0.
            _buffer = buffer ?? new byte[0];
            _limit = _buffer.Length;
        }

        /// <summary>
        /// The whole buffer is the top-level item, with no length in front of it. The create
        /// delegate, when given, replaces the reflection in Create.
        /// </summary>
        public static T FromBytes<T>(byte[] bytes, Func<ProtoInput, T> create = null) where T : ProtoItem
        {
            var input = new ProtoInput(bytes);
            if (create != null)
            {
                return create(input);
            }
            return (T)input.Create(typeof(T));
        }

        #region Items

        /// <summary>
        /// Makes an item of the given type from the fields up to the current limit, through the type's own
        /// static ReadAndCreate where it has one (it picks the derived type), else through its default constructor.
        /// </summary>
        private ProtoItem Create(Type type)
        {
            // DeclaredOnly means a ReadAndCreate inherited from a base type is not used. Its
            // return type must be the type itself or one derived from it.
            var readAndCreate = type.GetMethod("ReadAndCreate", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, new[] { typeof(ProtoInput) }, null);
            if (readAndCreate != null && type.IsAssignableFrom(readAndCreate.ReturnType))
            {
                return (ProtoItem)readAndCreate.Invoke(null, new object[] { this });
            }
            var item = (ProtoItem)Activator.CreateInstance(type);
            item.ReadFields(this);
            return item;
        }

        private int PushLimit()
        {
            // The length is read before the flag is cleared, because reading it is what consumes
            // the pending length.
            int length = (int)ReadVarint();
            _pendingLength = false;
            int oldLimit = _limit;
            _limit = _position + length;
            // A nested length reaching past the enclosing limit is rejected, so no read can cross
            // the end of its parent.
            if (_limit > oldLimit)
            {
                throw new FormatException("raksha: item runs past its end");
            }
            return oldLimit;
        }

        private void PopLimit(int oldLimit)
        {
            // Moves to the nested end whether or not every byte was read, which skips any trailing
            // unknown data.
            _position = _limit;
            _limit = oldLimit;
        }

        /// <summary>
        /// Reads a nested item into the given one: the field just announced, or, when called from a ReadAndCreate,
        /// the rest of the current item.
        /// </summary>
        public ProtoItem ReadObject(ProtoItem item)
        {
            // The flag is set only right after a length-delimited header. Without it, the
            // remaining bytes of the current item are read as this one.
            if (_pendingLength)
            {
                int oldLimit = PushLimit();
                item.ReadFields(this);
                PopLimit(oldLimit);
            }
            else
            {
                item.ReadFields(this);
            }
            return item;
        }

        public object ReadObject(Type type)
        {
            // Always reads a length, so this must follow a length-delimited header.
            int oldLimit = PushLimit();
            var item = Create(type);
            PopLimit(oldLimit);
            return item;
        }

        public Array ReadObjects(Type type)
        {
            return ReadObjects(type, null);
        }

        public Array ReadObjects(Type type, Func<ProtoInput, ProtoItem> create)
        {
            var items = new List<ProtoItem>();
            // An array is one length-delimited block holding each item with its own length and no
            // field headers. For example, 05 02 aa bb 01 cc holds two items, of 2 bytes and 1
            // byte.
            int arrayLimit = PushLimit();
            while (_position < _limit)
            {
                int oldLimit = PushLimit();
                items.Add(create != null ? create(this) : Create(type));
                PopLimit(oldLimit);
            }
            PopLimit(arrayLimit);
            var array = Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(items[i], i);
            }
            return array;
        }

        public string[] ReadStrings()
        {
            var items = new List<string>();
            int arrayLimit = PushLimit();
            while (_position < _limit)
            {
                items.Add(ReadStringValue());
            }
            PopLimit(arrayLimit);
            return items.ToArray();
        }

        public int[] ReadInts()
        {
            var items = new List<int>();
            int arrayLimit = PushLimit();
            while (_position < _limit)
            {
                // Elements are zigzag varints, cut to int.
                items.Add((int)ReadLongZ());
            }
            PopLimit(arrayLimit);
            return items.ToArray();
        }

        public CheckpointItem StartCheckPoint()
        {
            return new CheckpointItem { position = _position, wireType = _wireType, pendingLength = _pendingLength };
        }

        public void RestoreCheckpoint(CheckpointItem checkpoint)
        {
            _position = checkpoint.position;
            _wireType = checkpoint.wireType;
            _pendingLength = checkpoint.pendingLength;
        }

        #endregion

        #region Fields

        /// <summary>Reads the next field's key and returns its field number, or 0 at the end of the current item.</summary>
        public int ReadFieldHeader()
        {
            if (_position >= _limit)
            {
                return 0;
            }
            // The key packs the field number above three wire-type bits. For example, key 18 gives
            // field 2 with wire type 2.
            ulong key = ReadVarint();
            _wireType = (int)(key & 7);
            _pendingLength = _wireType == ProtoOutput.WireLengthDelimited;
            return (int)(key >> 3);
        }

        public void Skip()
        {
            switch (_wireType)
            {
                case ProtoOutput.WireVarint:
                    ReadVarint();
                    break;
                case ProtoOutput.WireFixed64:
                    Advance(8);
                    break;
                case ProtoOutput.WireLengthDelimited:
                    // A length-delimited value is passed over as its length varint plus that many
                    // bytes.
                    Advance((int)ReadVarint());
                    break;
                case ProtoOutput.WireFixed32:
                    Advance(4);
                    break;
                default:
                    throw new FormatException("raksha: unknown wire type " + _wireType);
            }
            // Clearing the flag stops a later ReadObject from reading a length that was already
            // consumed.
            _pendingLength = false;
        }

        public bool ReadBool()
        {
            return ReadVarint() != 0;
        }

        public int ReadInt()
        {
            return (int)ReadVarint();
        }

        public uint ReadUint()
        {
            return (uint)ReadVarint();
        }

        public long ReadLong()
        {
            return (long)ReadVarint();
        }

        public ulong ReadUlong()
        {
            return ReadVarint();
        }

        public int ReadIntZ()
        {
            return (int)ReadLongZ();
        }

        public long ReadLongZ()
        {
            ulong value = ReadVarint();
            // Zigzag decoding maps 0, 1, 2, 3, 4 to 0, -1, 1, -2, 2. For example, 3 gives 1 ^ -1 =
            // -2.
            return (long)(value >> 1) ^ -(long)(value & 1);
        }

        public float ReadFloat()
        {
            // Advance checks the bounds before the bytes are read. BitConverter then reads them in
            // the machine's byte order.
            Advance(4);
            return BitConverter.ToSingle(_buffer, _position - 4);
        }

        public double ReadDouble()
        {
            Advance(8);
            return BitConverter.ToDouble(_buffer, _position - 8);
        }

        public string ReadString()
        {
            // Strings carry their own length, which is read here, so the pending flag is cleared
            // by hand.
            _pendingLength = false;
            return ReadStringValue();
        }

        public byte[] ReadBytes()
        {
            _pendingLength = false;
            int length = (int)ReadVarint();
            Advance(length);
            var bytes = new byte[length];
            // Copies the bytes out, so the result does not share the input buffer.
            Array.Copy(_buffer, _position - length, bytes, 0, length);
            return bytes;
        }

        private string ReadStringValue()
        {
            int length = (int)ReadVarint();
            Advance(length);
            return Encoding.UTF8.GetString(_buffer, _position - length, length);
        }

        private ulong ReadVarint()
        {
            ulong value = 0;
            // Each byte adds its low 7 bits, lowest first, until a byte with the high bit clear.
            // At most 10 bytes are read. For example, AC 02 gives 44 + 2·128 = 300.
            for (int shift = 0; shift < 64; shift += 7)
            {
                if (_position >= _limit)
                {
                    throw new FormatException("raksha: varint runs past the end");
                }
                byte b = _buffer[_position++];
                value |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return value;
                }
            }
            throw new FormatException("raksha: varint too long");
        }

        private void Advance(int count)
        {
            // Rejects negative counts, which come from a length varint too large for int once
            // cast.
            if (count < 0 || _position + count > _limit)
            {
                throw new FormatException("raksha: field runs past the end");
            }
            _position += count;
        }

        #endregion
    }
}
