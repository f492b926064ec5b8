/*
 * Turns a ProtoItem into bytes: ToBytes hands a fresh ProtoOutput to the item's Write, which calls
 * the typed Write overloads in field order, each adding a key and a value to one private stream.
 * Nested items and arrays are first written into a separate ProtoOutput, so their byte length is
 * known before their length prefix goes out. Plain int and long fields use two's-complement
 * varints, while WriteZ and int arrays use zig-zag varints.
 */
using System;
using System.IO;
using System.Text;

namespace raksha
{
    /// <summary>
    /// Writes items in the raksha wire format: a key of (field number &lt;&lt; 3 | wire type) before each field,
    /// varints, zig-zag varints, fixed 32/64 bit values, and length-delimited strings, bytes, items and arrays.
    /// An array is one length-delimited field holding each element length-delimited.
    /// </summary>
    public class ProtoOutput
    {
        public const int WireVarint = 0;
        public const int WireFixed64 = 1;
        public const int WireLengthDelimited = 2;
        public const int WireFixed32 = 5;

        private readonly MemoryStream _stream = new MemoryStream();

        public static byte[] ToBytes(ProtoItem item)
        {
            var output = new ProtoOutput();
            item.Write(output);
            return output._stream.ToArray();
        }

        private void WriteKey(int key, int wireType)
        {
            // Key 3 with WireLengthDelimited gives (3 << 3) | 2 = 26, the single byte 0x1A, and
            // keys up to 15 fit in one byte. The uint cast keeps a negative key from filling the
            // top bits.
            WriteVarint(((ulong)(uint)key << 3) | (uint)wireType);
        }

        private void WriteVarint(ulong value)
        {
            // Each byte holds seven bits, lowest first, with the high bit set on all but the last.
            // For 300, (byte)(300 | 0x80) gives 0xAC, then 300 >> 7 = 2 gives 0x02.
            while (value >= 0x80)
            {
                _stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            _stream.WriteByte((byte)value);
        }

        private void WriteLengthDelimited(byte[] bytes)
        {
            WriteVarint((ulong)bytes.Length);
            _stream.Write(bytes, 0, bytes.Length);
        }

        private static ulong ZigZag(long value)
        {
            // value >> 63 is all ones when value is negative, so 0, -1, 1 and -2 map to 0, 1, 2
            // and 3, and small values of either sign stay one byte.
            return (ulong)((value << 1) ^ (value >> 63));
        }

        public void Write(int key, bool value)
        {
            WriteKey(key, WireVarint);
            WriteVarint(value ? 1UL : 0UL);
        }

        public void Write(int key, int value)
        {
            WriteKey(key, WireVarint);
            // A negative int is sign-extended, so -1 becomes ulong.MaxValue and takes ten bytes,
            // where WriteZ needs one.
            WriteVarint((ulong)(long)value);
        }

        public void Write(int key, uint value)
        {
            WriteKey(key, WireVarint);
            WriteVarint(value);
        }

        public void Write(int key, long value)
        {
            WriteKey(key, WireVarint);
            WriteVarint((ulong)value);
        }

        public void Write(int key, ulong value)
        {
            WriteKey(key, WireVarint);
            WriteVarint(value);
        }

        public void WriteZ(int key, int value)
        {
            WriteZ(key, (long)value);
        }

        public void WriteZ(int key, long value)
        {
            WriteKey(key, WireVarint);
            WriteVarint(ZigZag(value));
        }

        public void Write(int key, float value)
        {
            WriteKey(key, WireFixed32);
            // BitConverter gives the bytes in the machine's byte order, which is little-endian on
            // common platforms.
            _stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public void Write(int key, double value)
        {
            WriteKey(key, WireFixed64);
            _stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void Write(int key, string value)
        {
            WriteKey(key, WireLengthDelimited);
            // Null and "" give the same bytes. The prefix counts UTF-8 bytes rather than chars, so
            // "é" has length 2.
            WriteLengthDelimited(Encoding.UTF8.GetBytes(value ?? ""));
        }

        public void Write(int key, byte[] value)
        {
            WriteKey(key, WireLengthDelimited);
            WriteLengthDelimited(value ?? new byte[0]);
        }

        /// <summary>Writes a nested item; an item with no fields set is only written when writeEmpty is set.</summary>
        public void Write(int key, ProtoItem value, bool writeEmpty)
        {
            var bytes = ToBytes(value);
            // An item that wrote nothing is left out, so a reader sees no field at all; writeEmpty
            // keeps the key and a zero length.
            if (bytes.Length == 0 && !writeEmpty)
            {
                return;
            }
            WriteKey(key, WireLengthDelimited);
            WriteLengthDelimited(bytes);
        }

        public void Write(int key, ProtoItem[] values)
        {
            var array = new ProtoOutput();
            foreach (var value in values)
            {
                // Elements carry no keys, only their own length, and a null one is written as
                // length 0, the same as an item with no fields set.
                array.WriteLengthDelimited(value == null ? new byte[0] : ToBytes(value));
            }
            WriteKey(key, WireLengthDelimited);
            WriteLengthDelimited(array._stream.ToArray());
        }

        public void Write(int key, string[] values)
        {
            var array = new ProtoOutput();
            foreach (var value in values)
            {
                array.WriteLengthDelimited(Encoding.UTF8.GetBytes(value ?? ""));
            }
            WriteKey(key, WireLengthDelimited);
            WriteLengthDelimited(array._stream.ToArray());
        }

        public void Write(int key, int[] values)
        {
            var array = new ProtoOutput();
            foreach (var value in values)
            {
                // Int elements carry no length of their own: their zig-zag varints follow each
                // other, so [1, -1] gives the body 02 01 under a length of 2.
                array.WriteVarint(ZigZag(value));
            }
            WriteKey(key, WireLengthDelimited);
            WriteLengthDelimited(array._stream.ToArray());
        }
    }
}
