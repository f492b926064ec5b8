using System;
using System.IO;

namespace com.torvinex.network
{
    /// <summary>
    /// One message on the connection to the game server's gateway, in either direction. On the wire a frame is:
    /// <code>
    /// int32  length of the rest of the frame
    /// int32  message id: the game numbers its messages; a response carries the id of the message it answers
    /// int32  length of the header
    /// bytes  the gateway's header, a raksha item: ClientServerMessageHeader from the game,
    ///        ServerClientMessageHeader from the server
    /// bytes  the payload, to the end of the frame: the service's raksha message, or nothing
    /// </code>
    /// Integers are big-endian. The user service's payload is a BaseReq or BaseResp; the batched services' payload
    /// is a BatchRequest or BatchResponse (com.torvinex.rpc), each request and response carrying its own header and body.
    /// </summary>
    public class MessageFrame
    {
        public const int MaxLength = 64 * 1024 * 1024;

        public int id;
        public byte[] header;
        public byte[] payload;

        public byte[] ToBytes()
        {
            int payloadLength = payload != null ? payload.Length : 0;
            var bytes = new byte[12 + header.Length + payloadLength];
            WriteInt(bytes, 0, bytes.Length - 4);
            WriteInt(bytes, 4, id);
            WriteInt(bytes, 8, header.Length);
            Array.Copy(header, 0, bytes, 12, header.Length);
            if (payloadLength > 0)
            {
                Array.Copy(payload, 0, bytes, 12 + header.Length, payloadLength);
            }
            return bytes;
        }

        /// <summary>
        /// Reads the next frame, waiting for it; null when the stream ends between frames. An empty payload is read as none.
        /// </summary>
        public static MessageFrame Read(Stream stream)
        {
            var lengthBytes = new byte[4];
            if (!ReadFully(stream, lengthBytes, true))
            {
                return null;
            }
            int length = ReadInt(lengthBytes, 0);
            if (length < 8 || length > MaxLength)
            {
                throw new IOException("Bad frame length " + length);
            }
            var bytes = new byte[length];
            ReadFully(stream, bytes, false);

            int headerLength = ReadInt(bytes, 4);
            if (headerLength < 0 || headerLength > length - 8)
            {
                throw new IOException("Bad header length " + headerLength);
            }
            var frame = new MessageFrame();
            frame.id = ReadInt(bytes, 0);
            frame.header = new byte[headerLength];
            Array.Copy(bytes, 8, frame.header, 0, headerLength);
            int payloadLength = length - 8 - headerLength;
            if (payloadLength > 0)
            {
                frame.payload = new byte[payloadLength];
                Array.Copy(bytes, 8 + headerLength, frame.payload, 0, payloadLength);
            }
            return frame;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count <= 0)
                {
                    if (read == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("Connection closed inside a frame");
                }
                read += count;
            }
            return true;
        }

        private static void WriteInt(byte[] bytes, int offset, int value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        private static int ReadInt(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
