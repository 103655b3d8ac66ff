/*
 * Tests building packets from their bytes and reading back the packet type, the validation state
 * and the decoded data. The cases are a Config packet, short replies and requests, a header
 * variant that is rewritten, packets broken in checksum, length or type, and packets made from a
 * type alone. ConfigBytes returns a fresh copy of a valid Config packet's bytes on each call, so a
 * test can change them without affecting another.
 */
using P3.Pkts;
using P3.V4;
using Utilities;
using Xunit;

namespace Tests
{
    public class PktTests
    {
        static byte[] ConfigBytes()
        {
            return new Config().Bytes.DuplicateArrayBytes();
        }

        [Fact]
        public void ParsesAndDecodesADataPacket()
        {
            Pkt pkt = new Pkt(ConfigBytes());
            Assert.Equal(PacketType.ConfigV4, pkt.PacketType);
            Assert.Equal(ValidationState.OK, pkt.ValidationState);
            // 40 encoded bytes decode to 35, with the version first.
            Assert.Equal(35, pkt.Data.Length);
            Assert.Equal((byte)PacketVersion.V4, pkt.Data[0]);
            Assert.Equal(0x06, pkt.Data[1]);
            Assert.Equal(0xE0, pkt.Data[7]);        // 60 with its top bit from the block's eighth byte, 40
        }

        [Fact]
        public void ParsesRepliesAndRequests()
        {
            Pkt ack = new Pkt(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 10 F7"));
            Assert.Equal(PacketType.Ack, ack.PacketType);
            Assert.Equal(ValidationState.OK, ack.ValidationState);
            // Short replies carry no data, so Data is an empty array, not null.
            Assert.Empty(ack.Data);

            // This reply has a shorter header than the ack above, yet it still parses as OK.
            Pkt fw = new Pkt(ArrayFuncs.StringAsBytes("F0 00 20 5F 1E F7"));
            Assert.Equal(PacketType.FwNak, fw.PacketType);
            Assert.Equal(ValidationState.OK, fw.ValidationState);

            Pkt req = new Pkt(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 21 01 02 F7"));
            Assert.Equal(PacketType.PatternReqV3, req.PacketType);
            Assert.Equal(ValidationState.OK, req.ValidationState);
        }

        [Fact]
        public void AlternativeHeaderIsRewritten()
        {
            byte[] bytes = ConfigBytes();
            // AltPktHdr is copied over the start of the bytes. Parsing swaps it back to PktHdr, so
            // the result equals untouched Config bytes.
            Pkt.AltPktHdr.CopyArrayBytes(bytes);
            Pkt pkt = new Pkt(bytes);
            Assert.Equal(PacketType.ConfigV4, pkt.PacketType);
            Assert.Equal(ValidationState.OK, pkt.ValidationState);
            Assert.True(pkt.Bytes.ArrayBytesAreEqual(Pkt.PktHdr));
            Assert.Equal(ConfigBytes(), pkt.Bytes);
        }

        [Fact]
        public void InvalidPacketsReportTheirFault()
        {
            byte[] corrupt = ConfigBytes();
            // Flipping the low bit of one byte keeps the length, so only the checksum fails, and
            // Data is then empty.
            corrupt[12] ^= 0x01;
            Pkt badCsum = new Pkt(corrupt);
            Assert.Equal(ValidationState.BadCsum, badCsum.ValidationState);
            Assert.Empty(badCsum.Data);

            byte[] shortData = ConfigBytes();
            // The last three bytes, including the closing F7, are dropped and an F7 is appended,
            // so the packet is two bytes shorter than a Config packet.
            Pkt badCarrierLength = new Pkt(ArrayFuncs.ConcatByteArrays(shortData.DuplicateArrayBytes(0, shortData.Length - 3), new byte[] { 0xF7 }));
            Assert.Equal(ValidationState.BadLength, badCarrierLength.ValidationState);

            // One extra byte after an otherwise valid ack is a length fault, not an unknown type.
            Pkt longAck = new Pkt(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 10 00 F7"));
            Assert.Equal(ValidationState.BadLength, longAck.ValidationState);

            Pkt unknown = new Pkt(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 77 F7"));
            Assert.Equal(ValidationState.UnknownType, unknown.ValidationState);

            // A message too short to hold a header, or one whose header does not match, is
            // reported as UnknownType.
            Assert.Equal(ValidationState.UnknownType, new Pkt(ArrayFuncs.StringAsBytes("F0 F7")).ValidationState);
            Assert.Equal(ValidationState.UnknownType, new Pkt(ArrayFuncs.StringAsBytes("F0 01 02 03 04 05 06 10 F7")).ValidationState);
        }

        [Fact]
        public void MakesPacketsFromATypeThatParseBack()
        {
            // A Pkt built from a type alone gets that type's fixed bytes; the loop below parses
            // each type back and requires the same type and a valid state.
            Assert.Equal(ArrayFuncs.StringAsBytes("F0 00 20 5F 10 F7"), new Pkt(PacketType.FwAck).Bytes);
            Assert.Equal(ArrayFuncs.StringAsBytes("F0 00 20 5F 2E F7"), new Pkt(PacketType.FwBadCsumNak).Bytes);
            Assert.Equal(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 1E F7"), new Pkt(PacketType.Nak).Bytes);

            PacketType[] types = { PacketType.Ack, PacketType.Nak, PacketType.FwAck, PacketType.FwNak,
                PacketType.FwAllOkAck, PacketType.FwBadCsumNak, PacketType.PatternReqV3,
                PacketType.PartPlayListReqV3, PacketType.BankFtsReqV3, PacketType.ConfigReqV3,
                PacketType.BankTerminateV4 };
            foreach (PacketType type in types)
            {
                Pkt parsed = new Pkt(new Pkt(type).Bytes);
                Assert.Equal(type, parsed.PacketType);
                Assert.Equal(ValidationState.OK, parsed.ValidationState);
            }
        }
    }
}
