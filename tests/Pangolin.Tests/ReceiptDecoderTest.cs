/*
 * Builds a receipt by hand out of nested DER elements and checks that ReceiptDecoder.Decode
 * returns one entry for each in-app attribute, in order, with its product, quantity, transaction
 * and optional cancellation time. Der, Int and Attribute build bytes from the inside out, InApp
 * groups one purchase's fields, and Receipt wraps the attribute set in the container and encodes
 * it as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.torvinex.pangolin.iap;
using Xunit;

namespace Pangolin.Tests
{
    // PangolinIAP decodes a subscription's receipt to find its order and whether it was cancelled.
    public class ReceiptDecoderTest
    {
        // A DER element: tag, length (short or long form), content.
        private static byte[] Der(byte tag, params byte[][] content)
        {
            byte[] body = content.SelectMany(b => b).ToArray();
            // Bodies under 128 bytes use one length byte. Larger ones use 0x82 followed by the
            // length as two big-endian bytes, so a 200-byte body gets 0x82 0x00 0xC8.
            var length = body.Length < 0x80 ? new[] { (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
            return new[] { tag }.Concat(length).Concat(body).ToArray();
        }

        private static byte[] Int(int value)
        {
            // Two bytes, high byte first, are used from 128 on. For 200 the leading 0x00 keeps the
            // value positive, and 1701 gives 0x06 0xA5.
            return value < 0x80 ? Der(0x02, new[] { (byte)value }) : Der(0x02, new[] { (byte)(value >> 8), (byte)value });
        }

        // A receipt attribute: SEQUENCE { type, version, OCTET STRING value }.
        private static byte[] Attribute(int type, byte[] value)
        {
            // The version is always 1 and the value is wrapped in an OCTET STRING, as the decoder
            // expects for each attribute.
            return Der(0x30, Int(type), Int(1), Der(0x04, value));
        }

        private static byte[] InApp(string product, string transaction, string cancelled)
        {
            var fields = new List<byte[]>
            {
                Attribute(1701, Int(1)),
                Attribute(1702, Der(0x0C, Encoding.UTF8.GetBytes(product))),
                Attribute(1703, Der(0x0C, Encoding.UTF8.GetBytes(transaction)))
            };
            // A null cancellation leaves the field out entirely, which the decoder must report as
            // a null cancellationDate.
            if (cancelled != null)
            {
                fields.Add(Attribute(1712, Der(0x16, Encoding.ASCII.GetBytes(cancelled))));
            }
            // One purchase's fields form a SET, carried as the value of an attribute typed 17.
            return Attribute(17, Der(0x31, fields.ToArray()));
        }

        // The receipt's attribute set, wrapped as the signed data of a PKCS#7 container.
        private static string Receipt(params byte[][] attributes)
        {
            byte[] signedDataOid = Der(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02 });
            byte[] dataOid = Der(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 });
            byte[] payload = Der(0x31, attributes);
            // The signed data holds version 1, an empty SET and the inner content, whose payload
            // is the attribute SET inside an OCTET STRING.
            byte[] signedData = Der(0x30, Int(1), Der(0x31), Der(0x30, dataOid, Der(0xA0, Der(0x04, payload))));
            return Convert.ToBase64String(Der(0x30, signedDataOid, Der(0xA0, signedData)));
        }

        [Fact]
        public void AReceiptGivesEachPurchaseWithItsOrderAndCancellation()
        {
            string token = Receipt(
                Attribute(2, Der(0x0C, Encoding.UTF8.GetBytes("com.example.fastlane"))),
                InApp("vip_monthly", "GPA.1111", null),
                InApp("vip_monthly", "GPA.2222", "2017-03-04T05:06:07Z"));

            List<ReceiptDecoder.IapReceipt> receipts = ReceiptDecoder.Decode(token);

            // Only the two purchase attributes produce entries; the type-2 attribute adds none.
            Assert.Equal(new[] { "GPA.1111", "GPA.2222" }, receipts.Select(r => r.transactionId));
            ReceiptDecoder.IapReceipt cancelled = receipts.Find(r => r.transactionId == "GPA.2222");
            Assert.Equal("vip_monthly", cancelled.productId);
            Assert.Equal(1, cancelled.quantity);
            // Converting to UTC makes the check independent of the DateTime kind the decoder
            // returns.
            Assert.Equal(new DateTime(2017, 3, 4, 5, 6, 7, DateTimeKind.Utc), cancelled.cancellationDate.Value.ToUniversalTime());
            Assert.Null(receipts[0].cancellationDate);
        }
    }
}
