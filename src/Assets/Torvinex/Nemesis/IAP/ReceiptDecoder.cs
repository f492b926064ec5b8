using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using com.torvinex.logger;

namespace com.torvinex.pangolin.iap
{
    /// <summary>
    /// Receipt decoder to decode and print an iOS StoreKit receipt.
    /// </summary>
    public class ReceiptDecoder   
    {

        /// <summary>
        /// Decodes a receipt and returns a list of the IAP transactions it contains.
        /// If a receipt becomes invalid, due to the loss of privileges or cancellation, a record representing the event
        /// will be present in the result, and the corresponding expires_date, web_order_line_item_id,
        /// original_purchase_date, and is_trial_period fields will not be populated.
        /// </summary>
        /// <param name="base64">A Base64-encoded purchase receipt</param>
        public static List<IapReceipt> Decode(string base64)
        {
            // Invalid Base64 throws FormatException. No exception is caught in this class; all
            // reach the caller.
            byte[] value = Convert.FromBase64String(base64);
            
            //Get the payload from PKCS#7 container
            value = ExtractPkcs7Payload(value);
                
            List<ReceiptAttribute> attributesList;

            // The payload's outer element is a set whose value holds the raw bytes of all
            // top-level attributes.
            using (MemoryStream receipt = new MemoryStream(value, false))
            {
                Element receiptElement = ReadElement(receipt);
                attributesList = ReadAttributes(receiptElement);
            }
            List<IapReceipt> iapReceipts = new List<IapReceipt>();

            //Check if the receipt contains a list of IAP receipts and read them
            foreach (ReceiptAttribute attribute in attributesList)
            {
                // Type values arrive as long or sbyte, so they are converted to int before
                // matching. Attributes of any other type are ignored.
                switch (Convert.ToInt32(attribute.type.value))
                {
                    // Type 17 holds a nested encoded set of purchase attributes; each occurrence
                    // becomes one IapReceipt.
                    case 17:
                        IapReceipt iapReceipt = new IapReceipt();

                        // The attribute value is an octet string whose bytes form a complete
                        // element, so it is parsed again.
                        Element iapReceiptElement = ReadElement((byte[])attribute.value.value);
                        List<ReceiptAttribute> iapReceiptAttributes = ReadAttributes(iapReceiptElement);

                        // Unknown types are skipped, leaving fields at null or 0. A repeated type
                        // overwrites the earlier value.
                        foreach (ReceiptAttribute iapReceiptAttribute in iapReceiptAttributes)
                        {
                            switch (Convert.ToInt32(iapReceiptAttribute.type.value))
                            {
                                case 1701: //Quantity
                                    iapReceipt.quantity = iapReceiptAttribute.AsInteger();
                                    break;

                                case 1702: //Product Identifier
                                    iapReceipt.productId = iapReceiptAttribute.AsString();
                                    break;

                                case 1703: //Transaction identifier
                                    iapReceipt.transactionId = iapReceiptAttribute.AsString();
                                    break;

                                case 1705: //Original Transaction Identifier
                                    iapReceipt.originalTransactionId = iapReceiptAttribute.AsString();
                                    break;

                                case 1704: //Purchase date
                                    iapReceipt.purchaseDate = iapReceiptAttribute.AsDate();
                                    break;

                                case 1706: //Original Purchase date
                                    iapReceipt.originalPurchaseDate = iapReceiptAttribute.AsDate();
                                    break;

                                case 1708: //Expires date
                                    iapReceipt.expiresDate = iapReceiptAttribute.AsDate();
                                    break;

                                case 1712: //Cancellation date
                                    iapReceipt.cancellationDate = iapReceiptAttribute.AsDate();
                                    break;

                                case 1711: //Web order line item identifier
                                    iapReceipt.webOrderLineItemId = iapReceiptAttribute.AsInteger();
                                    break;
                            }
                        }

                        iapReceipts.Add(iapReceipt);
                        break;
                }
            }
           
            return iapReceipts;
        }

        /// <summary>
        /// Walks a fixed path through the container and returns the bytes of the innermost octet
        /// string. A different layout ends in an exception from a cast or a read.
        /// </summary>
        private static byte[] ExtractPkcs7Payload(byte[] bytes)
        {
            // Outer sequence: a content type identifier followed by a [0] context-specific
            // wrapper.
            Element container = ReadElement(bytes);
            using (MemoryStream containerStream = new MemoryStream((byte[])container.value))
            {
                //Read object identifier and content
                Element ignore = ReadElement(containerStream);
                // The [0] wrapper has tag number 0, which no branch in ReadElement matches. Its
                // raw bytes are therefore kept, which the cast below relies on.
                Element content = ReadElement(containerStream);
                //And actual playload data
                content = ReadElement((byte[]) content.value);

                // Inside are the version, the digest algorithm set and the encapsulated content
                // info; only the third is opened.
                using (MemoryStream contentStream = content.GetSubstream())
                {
                    //Read sets and versions and get into the content data
                    Element contentData = ReadElement(contentStream);
                    contentData = ReadElement(contentStream);
                    contentData = ReadElement(contentStream); //this bit is a SET

                    using (MemoryStream contentDataStream = contentData.GetSubstream())
                    {
                        // Content info: a content type identifier, then another [0] wrapper around
                        // the payload octet string.
                        contentData = ReadElement(contentDataStream);
                        contentData = ReadElement(contentDataStream);

                        // The octet string (tag 0x04) keeps raw bytes, and those bytes are the
                        // receipt itself.
                        using (MemoryStream inceptionStream = contentData.GetSubstream())
                        {
                            //Extract the actual payload bytes
                            bytes = (byte[])ReadElement(inceptionStream).value;
                        }
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Reads all the receipt attributes from an ASN.1 encoded receipt
        /// </summary>
        private static List<ReceiptAttribute> ReadAttributes(Element receiptsElement)
        {
            // Each child of the set is expected to be a sequence of type, version and value. An
            // empty set yields an empty list.
            List<ReceiptAttribute> attributes = new List<ReceiptAttribute>();
            using (MemoryStream receipt = new MemoryStream((byte[])receiptsElement.value))
            {
                // Reads children until every byte of the set has been consumed.
                while (receipt.Position < receipt.Length)
                {
                    Element element = ReadElement(receipt);

                    attributes.Add(ReadReceiptAttribute((byte[])element.value));
                }
            }
            return attributes;
        }

        /// <summary>
        /// Reads a specific ReceiptAttribute element (a top-level element)
        /// </summary>
        private static ReceiptAttribute ReadReceiptAttribute(byte[] data)
        {
            ReceiptAttribute attribute = new ReceiptAttribute();
            using (MemoryStream attributeStream = new MemoryStream(data))
            {
                attribute.type = ReadElement(attributeStream);
                attribute.version = ReadElement(attributeStream);
                attribute.value = ReadElement(attributeStream);
            }
            return attribute;
        }

        /// <summary>
        /// Reads a byte from the stream and throw an exception if the read operation returns -1 (end of stream)
        /// </summary>
        private static int ReadOrDie(MemoryStream stream)
        {
            // Used where a -1 from ReadByte would otherwise be folded into a length value.
            int value = stream.ReadByte();
            if (value == -1)
            {
                throw new InvalidOperationException("End of stream reached");
            }

            return value;
        }

        /// <summary>
        /// Reads a single ASN.1 element from a memory stream
        /// </summary>
        private static Element ReadElement(byte[] bytes)
        {
            // Reads only the first element; any bytes after it are ignored.
            using (MemoryStream memoryStream = new MemoryStream(bytes, false))
            {
                return ReadElement(memoryStream);
            }
        }

        private static Element ReadElement(MemoryStream stream)
        {
            // Element is a struct, so ReadIdentifier takes it by ref to fill this copy.
            Element element = new Element();

            //Read metadata
            //Class + tag
            ReadIdentifier(stream, ref element);

            //Length
            element.length = ReadLength(stream);

            // Indefinite (0x80) lengths are rejected, so every element must state its size.
            if (element.length == -1)
            {
                throw new InvalidOperationException("Unsupported indefinite length");
            }

            //Read data elements
            switch (element.tag)
            {
                // Tags are matched without regard to class, so a context-specific tag with the
                // same number takes the same branch.
                case 0x02: //Integer
                    element.value = ReadInteger(stream, element.length, true);
                    break;

                // Tag 0x0C is decoded as UTF-8.
                case 0x0C: //Unicode string
                    byte[] uniBytes = new byte[element.length];
                    stream.Read(uniBytes, 0, element.length);

                    Encoding uniEncoding = Encoding.UTF8;
                    element.value = uniEncoding.GetString(uniBytes);
                    break;

                // Constructed types are not parsed here. Their raw bytes are kept, and callers
                // parse them again.
                case 0x10: //Sequence
                case 0x11: //Set
                case 0x04: //Raw bytes
                    byte[] seqBytes = new byte[element.length];
                    stream.Read(seqBytes, 0, element.length);
                    element.value = seqBytes;
                    break;

                case 0x16: //IA5 String(ascii)
                    byte[] ia5Bytes = new byte[element.length];
                    stream.Read(ia5Bytes, 0, element.length);

                    Encoding ia5Encoding = Encoding.ASCII;
                    element.value = ia5Encoding.GetString(ia5Bytes);
                    break;

                // Unknown tags, including context-specific [0] wrappers, keep their raw bytes so
                // they can still be opened.
                default: //default for unknown/unsupported data types
                    Console.WriteLine("Tag type " + element.tag + " not supported, consuming " + element.length + " bytes");
                    byte[] unknownBytes = new byte[element.length];
                    stream.Read(unknownBytes, 0, element.length);
                    element.value = unknownBytes;
                    break;
            }

            return element;
        }

        private static IConvertible ReadInteger(MemoryStream stream, int elementLength, bool signed)
        {
            byte[] value = new byte[elementLength];
            stream.Read(value, 0, elementLength);

            return ReadInteger(value, signed);
        }

        private static IConvertible ReadInteger(byte[] value, bool signed)
        {
            IConvertible returnValue;
            int length = value.Length;

            // A single byte is sign-extended by the sbyte cast: 0xFF gives -1 and 0x7F gives 127.
            if (length == 1) //Shortcut for tiny value
            {
                returnValue = ((sbyte)value[0]);
            }
            else if (length <= 8) //If it is more than 64 bits, reject
            {
                long rValue = 0;

                for (int i = 0; i < length; i++)
                {
                    // Big-endian: the bytes 0x01 0x2C give 300.
                    rValue = (rValue << 8) + value[i];
                }
                if (signed)
                {
                    //Fix signed number by subtracting 2**num_bits
                    int encSize = length << 3;
                    long subtractor = 1L << (encSize - 1);
                    // Two's complement for the encoded width. Example: 0xFF 0x38 reads as 65336
                    // and the subtractor is 32768, so (65336 ^ 32768) - 32768 = -200. Positive
                    // values are unchanged, so 0x00 0x80 stays 128. An empty value yields 0.
                    rValue = (rValue ^ subtractor) - subtractor;
                }

                returnValue = rValue;
            }
            else
            {
                // Values wider than 64 bits are rejected.
                throw new InvalidOperationException("Integer too big, " + length + " bytes");
            }
            
            return returnValue;
        }
        

        /// <summary>
        /// Reads the identifier (class + tag) from the stream
        /// </summary>
        private static void ReadIdentifier(MemoryStream stream, ref Element element)
        {
            // Identifier byte layout: bits 7-6 are the class, bit 5 the constructed flag and bits
            // 4-0 the tag. Example: 0x30 is a universal constructed sequence (tag 0x10), and 0x31
            // a set (tag 0x11).
            int tagByte = stream.ReadByte();

            // extract the bits
            element.@class = (IdentifierClass) ((tagByte >> 6) & 0x03);
            element.constructed = ((tagByte >> 5) & 0x01) != 0;
            element.tag = tagByte & 0x1f;

            // long-form identifiers
            if (element.tag == 0x1f)
            {
                // Tag number 0x1f means the real tag follows in base-128 bytes, with the high bit
                // set on all but the last. Example: 0x1F 0x81 0x00 gives tag 128.
                element.tag = 0;
                bool cont = true;

                while (cont)
                {
                    int oct = stream.ReadByte();
                    element.tag = element.tag << 7 | (oct & 0x7f);
                    cont = ((oct >> 7) & 0x01) != 0;
                }
            }
        }

        /// <summary>
        /// Values 0 to 3 match the two top bits of the identifier byte.
        /// </summary>
        internal enum IdentifierClass
        {
            /// <summary>
            /// Bit combo 0 0
            /// </summary>
            Universal,

            /// <summary>
            /// Bit combo 0 1
            /// </summary>
            Application,

            /// <summary>
            /// Bit combo 1 0
            /// </summary>
            ContextSpecific,

            /// <summary>
            /// Bit combo 1 1
            /// </summary>
            Private,
        }


        /// <summary>
        /// Reads the length from a received value
        /// </summary>
        private static int ReadLength(MemoryStream stream)
        {
            int length;
            int value = ReadOrDie(stream);

            // Short form: a first byte below 0x80 is the length itself.
            if (value >= 0 && value < 0x80)
            {
                length = value;
            }
            else if (value > 0x80 && value < 0xff)
            {
                // Long form: the low 7 bits count the big-endian length bytes that follow.
                // Example: 0x82 0x01 0x2C gives 300.
                int encodeBytes = value & 0x7f;
                length = 0;

                for (int i = 0; i < encodeBytes; i++)
                {
                    // Add the current read value to the length and shift previously read values one byte
                    length = (length << 8) + ReadOrDie(stream);
                }
            }
            else if (value == 0x80)
            {
                // Returned as -1, which ReadElement then rejects.
                length = -1; //Indefinite length
            }
            else
            {
                // 0xFF is reserved and throws.
                throw new InvalidOperationException("Can't happen");
            }

            return length;
        }

        /// <summary>
        /// Represents an ASN.1 encoded TLV element (Identifier metadata, Length and Value)
        /// </summary>
        internal struct Element
        {
            internal IdentifierClass @class;
            internal bool constructed;
            internal int tag;
            internal int length;
            /// <summary>
            /// Holds long or sbyte for integers, string for UTF-8 and IA5 strings, and byte[] for
            /// everything else.
            /// </summary>
            public object value;

            public override string ToString()
            {
                return "[Identifier " + @class + " " + (constructed ? "Constructed" : "Primitive") + " tag=" + tag + (length == -1 ? " indefinite length" : " length=" + length) + " value=" + value + "]";
            }

            public MemoryStream GetSubstream()
            {
                //If value is not RawBytes, this will fail.
                return new MemoryStream((byte[])value);
            }
        }

        /// <summary>
        /// Represents an ASN.1 encoded Sequence, where elements in the sequence have a type, version and value
        /// </summary>
        internal struct ReceiptAttribute
        {
            internal Element type;
            internal Element version;
            internal Element value;

            /// <summary>
            /// Returns the attribute value as an Integer
            /// </summary>
            public int AsInteger()
            {
                // Accepts either a direct integer or raw bytes wrapping an encoded integer. byte[]
                // is not IConvertible, so raw bytes take the second path.
                IConvertible returnVal = value.value as IConvertible;
                if (returnVal == null)
                {
                    returnVal = ReadElement((byte[])value.value).value as IConvertible;
                }

                // Convert.ToInt32 returns 0 for null and throws OverflowException outside the int
                // range.
                return Convert.ToInt32(returnVal);
            }

            /// <summary>
            /// Returns the attribute value as a string
            /// </summary>
            public string AsString()
            {
                // Returns null when the wrapped element is not a UTF-8 or IA5 string.
                return ReadElement((byte[])value.value).value as string;
            }

            /// <summary>
            /// Returns the attribute as a date value
            /// </summary>
            public DateTime? AsDate()
            {
                Element element = ReadElement((byte[])value.value);
                string stamp = element.value as string;
                // An empty date string, as in fields left unpopulated, gives null.
                if (string.IsNullOrEmpty(stamp))
                {
                    return null;
                }

                // Strings without a zone designator are read as UTC.
                return DateTime.Parse(stamp, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            }
        }

        public class IapReceipt
        {
            /// <summary>
            /// Int fields stay 0 and the other fields null when their attribute is absent.
            /// </summary>
            public int quantity;
            public string productId;
            public string transactionId;
            public string originalTransactionId;
            public DateTime? purchaseDate;
            public DateTime? originalPurchaseDate;
            public DateTime? expiresDate;
            public DateTime? cancellationDate;
            public int webOrderLineItemId;

            public override string ToString()
            {
                return "[IapReceipt" +
                       "\n\tquantity=" + quantity +
                       "\n\tproductId=" + productId +
                       "\n\ttransactionId=" + transactionId +
                       "\n\toriginalTransactionId=" + originalTransactionId +
                       "\n\tpurchaseDate=" + purchaseDate +
                       "\n\toriginalPurchaseDate=" + originalPurchaseDate +
                       "\n\texpiresDate=" + expiresDate +
                       "\n\tcancellationDate=" + cancellationDate +
                       "\n\twebOrderLineItemId=" + webOrderLineItemId +
                       "]";
            }
        }
    }

    /// <summary>
    /// Asynchronous delegate class to run receipt decoding off the main Unity thread to avoid hickups
    /// when receipts are large or complex
    /// </summary>
    class ReceiptDecoderJob
    {
        /// <summary>
        /// The worker thread writes iapReceipts and error. RunDecode reads them only after the
        /// thread has stopped or the wait has ended.
        /// </summary>
        internal string purchaseToken;
        internal List<ReceiptDecoder.IapReceipt> iapReceipts;
        internal Exception error;
        public ReceiptDecoderJob(string purchaseToken)
        {            
            this.purchaseToken = purchaseToken;
        }
        
        public System.Collections.IEnumerator RunDecode()
        {
            Thread thread = new Thread(DoDecode);
            thread.Start(this);
            DateTime start = DateTime.Now;
            // Waits at most about 3 seconds of wall-clock time, checking once per frame.
            DateTime timeoutAt = start.AddSeconds(3);
            while (thread.IsAlive)
            {
                if (DateTime.Now > timeoutAt)
                {
                    thread.Abort();
                    break;
                }
                yield return null;
            }
       
            // Runs on every path, so after a timeout or an error iapReceipts may still be null.
            Logger.InfoCh("iap", "Decoded receipts " + JsonFx.Json.JsonWriter.Serialize(iapReceipts, new JsonFx.Json.JsonWriterSettings { PrettyPrint = true }));
            if (error != null)
            {
                Logger.ErrorCh("iap", Logger.LogFollowup.GrabAsap, "Error decoding receipts ", error.GetType(), error.Message, error.StackTrace);
            }
        }

        internal static void DoDecode(System.Object jobObj)
        {
            ReceiptDecoderJob job = (ReceiptDecoderJob)jobObj;
            try
            {
                job.iapReceipts = ReceiptDecoder.Decode(job.purchaseToken);
            }
            catch (Exception e)
            {
                // Every exception is stored instead of thrown, so it can be logged from the
                // coroutine on the calling side.
                job.error = e;
            }
        }
    }
}
