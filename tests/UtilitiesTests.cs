/*
 * Checks the packet helpers of SSI_Scanner_Utilities on fixed bytes, without a port. The expected
 * checksums are two's complements of byte sums, written high byte first, and the traces below show
 * each one worked out.
 */
using System.Linq;
using Xunit;

namespace Zebra_SSI_Scanner.Tests
{
    /// <summary>
    /// The rules of the packet utilities that the scanner's commands rest on
    /// </summary>
    public class UtilitiesTests
    {
        [Fact]
        public void Checksums_MatchThePacketConstants_AndCatchAChangedByte()
        {
            // Every packet constant ends in the checksum of its other bytes, so the two checks
            // below must agree for each one.
            byte[][] packets =
            {
                SSI_Scanner_Utilities.ACK, SSI_Scanner_Utilities.NAK, SSI_Scanner_Utilities.START_SESSION,
                SSI_Scanner_Utilities.STOP_SESSION, SSI_Scanner_Utilities.FLASH_MODE, SSI_Scanner_Utilities.RESET_DEFAULTS,
                SSI_Scanner_Utilities.SCAN_ENABLE, SSI_Scanner_Utilities.SCAN_DISABLE, SSI_Scanner_Utilities.BEEP,
                SSI_Scanner_Utilities.IMAGE_FORMAT_BMP, SSI_Scanner_Utilities.IMAGE_FORMAT_JPEG,
                SSI_Scanner_Utilities.IMAGE_FORMAT_TIFF, SSI_Scanner_Utilities.REQUEST_REVISION
            };
            foreach (byte[] packet in packets)
            {
                Assert.True(SSI_Scanner_Utilities.ValidateChecksum(packet));
                Assert.Equal(packet.Skip(packet.Length - 2), SSI_Scanner_Utilities.GetChecksum(packet.Take(packet.Length - 2).ToArray()));
            }
            // 0x80 + 0x80 = 0x100, and 0x10000 - 0x100 = 0xFF00.
            Assert.Equal(new byte[] { 0xFF, 0x00 }, SSI_Scanner_Utilities.GetChecksum(new byte[] { 0x80, 0x80 }));
            // This is the ACK bytes with 0x00 changed to 0x01, so the sum no longer matches FF 28.
            Assert.False(SSI_Scanner_Utilities.ValidateChecksum(new byte[] { 0x04, 0xD0, 0x04, 0x01, 0xFF, 0x28 }));
        }

        [Fact]
        public void BuildSendParamPacket_HoldsNumbersValuesAndStatus()
        {
            // The pairs may be on one line or on several. A 0xFF comes after the status 0x08,
            // ahead of the first number. The sum up to the last value is 0x304, so the checksum is
            // 0x10000 - 0x304 = 0xFCFC.
            Assert.Equal(new byte[] { 0x0A, 0xC6, 0x04, 0x08, 0xFF, 0x05, 0x01, 0xF0, 0x30, 0x03, 0xFC, 0xFC },
                SSI_Scanner_Utilities.BuildSendParamPacket("0x05 0x01\n0xF0 0x30 0x03", 0x08));
            // Text without 0x prefixes gives no parameter bytes: "0" gives two zero bytes, and "05
            // 01" gives 00 02 followed by that pair's checksum 0x10000 - 2 = 0xFFFE.
            Assert.Equal(new byte[] { 0x00, 0x00 }, SSI_Scanner_Utilities.BuildSendParamPacket("0", 0x00));
            Assert.Equal(new byte[] { 0x00, 0x02, 0xFF, 0xFE }, SSI_Scanner_Utilities.BuildSendParamPacket("05 01", 0x00));
        }

        [Fact]
        public void BuildGetParamPacket_TakesOneTwoOrThreeByteNumbers()
        {
            // A number may be one byte, two bytes after F0, or three bytes after F8. The sum is
            // 0x2F5, so the checksum is 0xFD0B.
            Assert.Equal(new byte[] { 0x0A, 0xC7, 0x04, 0x00, 0x05, 0xF0, 0x30, 0xF8, 0x01, 0x02, 0xFD, 0x0B },
                SSI_Scanner_Utilities.BuildGetParamPacket("0x05\n0xF0 0x30\n0xF8 0x01 0x02"));
            // 0x05 + 0xC7 + 0x04 + 0xFE = 0x1CE, so the checksum is 0x10000 - 0x1CE = 0xFE32.
            Assert.Equal(new byte[] { 0x05, 0xC7, 0x04, 0x00, 0xFE, 0xFE, 0x32 }, SSI_Scanner_Utilities.BuildGetParamPacket("0xFE"));
        }

        [Fact]
        public void Readers_TakeTheirFieldsFromScannerPackets()
        {
            // The symbology comes from byte 4 (0x03) and the text from the bytes between it and
            // the last two.
            SSI_Scanner_Utilities.DecodeData(new byte[] { 0x08, 0xF3, 0x00, 0x00, 0x03, 0x41, 0x42, 0x43, 0xFE, 0x88 }, out string symbology, out string barcode);
            Assert.Equal("Code 128", symbology);
            Assert.Equal("ABC", barcode);
            Assert.Equal("Unknown symbol", SSI_Scanner_Utilities.GetSymbology(0xFF));

            // The text runs from byte 4 and stops two bytes before the checksum, so 0x12 0x34 are
            // left out.
            Assert.Equal("R1 ", SSI_Scanner_Utilities.GetRevision(new byte[] { 0x09, 0xA4, 0x00, 0x00, 0x52, 0x31, 0x20, 0x12, 0x34, 0xFE, 0x00 }));
            // The 0xFF after the four header bytes is skipped; the numbers and values that follow
            // are given as hex joined by dashes.
            Assert.Equal("05-01-F0-30-03", SSI_Scanner_Utilities.GetParamData(new byte[] { 0x0A, 0xC6, 0x00, 0x00, 0xFF, 0x05, 0x01, 0xF0, 0x30, 0x03, 0xFD, 0x0C }));

            Assert.Equal("Code128", SSI_Scanner_Utilities.GetParamText("0x08"));
            Assert.Equal("Suppress Power-up Beeps ", SSI_Scanner_Utilities.GetParamText("0xF1 0xD1"));
            // A number the table doesn't hold gives an empty string.
            Assert.Equal("", SSI_Scanner_Utilities.GetParamText("0xF9"));
        }
    }
}
