using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Zebra_SSI_Scanner.SSI_Scanner;

namespace Zebra_SSI_Scanner.Tests
{
    /// <summary>
    /// What SSI_Scanner does, each part run against the scanner stand-in as a caller runs it
    /// </summary>
    public class ScannerTests
    {
        private const string Revision = "STANDIN-R01 1 1 ";

        [Fact]
        public void Open_AnswersWithoutADevice()
        {
            // A new scanner has no port, so Open without arguments fails before it touches any
            // device.
            SSI_Scanner scanner = new SSI_Scanner();
            scanner.Open(out bool result, out string message);
            Assert.False(result);
            Assert.Equal("Port not set.  Cannot open.", message);

            // SetPort accepts a path that doesn't exist; the failure only shows when Open is
            // called.
            scanner.SetPort("/dev/ssi-no-such-port", out result, out message);
            scanner.Open(out result, out message);
            Assert.False(result);
            Assert.Equal("Error Opening Port.", message);
        }

        [Fact]
        public void Open_WithArgumentsOpensTheScannerPort()
        {
            using StandInSession session = new StandInSession();
            session.Scanner.Open(session.Link, RATE._19200, PARITY.NONE, STOPBITS.ONE, DATABITS.EIGHT, out bool result, out string message);
            Assert.True(result);
            Assert.Equal("Port Open.", message);
            // The rate is fixed while the port is open, so SetRate fails and leaves the current
            // rate as it is.
            session.Scanner.SetRate(RATE._9600, out result, out message);
            Assert.False(result);
            Assert.Equal("Port already open.  Cannot be changed.", message);
            session.Scanner.Close();

            // The constructor that takes settings opens the port itself, and result reports
            // whether that worked.
            SSI_Scanner opened = new SSI_Scanner(session.Link, RATE._9600, PARITY.NONE, STOPBITS.ONE, DATABITS.EIGHT, out result, out message);
            Assert.True(result);
            opened.Close();

            // After Close, Open without arguments reuses the link and settings from the earlier
            // Open.
            session.Scanner.Open(out result, out message);
            Assert.True(result);
            session.Scanner.FirmwareRevision();
            Assert.Equal(Revision, session.NextData(DATATYPE.REPLY_REVISION));
        }

        [Fact]
        public void Trigger_GivesTheBarcodeWithItsSymbologyAndAcksIt()
        {
            using StandInSession session = new StandInSession("08:012345678905");
            Assert.True(session.Open());
            session.Scanner.Trigger();
            session.Next(DATATYPE.ACK);
            // The library ACKs the barcode packet; its checksum is 0x10000 - (0x04 + 0xD0 + 0x04 +
            // 0x00) = 0x10000 - 0xD8 = 0xFF28.
            Assert.Equal("04-D0-04-00-FF-28", session.Next(DATATYPE.SENT_DATA).raw);
            var barcode = session.Next(DATATYPE.PACKETED_BARCODE_DATA);
            Assert.Equal("012345678905", barcode.data);
            Assert.Equal("UPC-A", barcode.symbology);

            session.Scanner.TriggerRelease();
            session.Next(DATATYPE.ACK);
        }

        [Fact]
        public void Trigger_LongBarcodeComesInSeveralPackets()
        {
            string text = string.Concat(Enumerable.Range(0, 300).Select(i => (char)('A' + i % 26)));
            using StandInSession session = new StandInSession("03:" + text);
            Assert.True(session.Open());
            session.Scanner.Trigger();
            var first = session.Next(DATATYPE.PACKETED_BARCODE_DATA_MULTIPACKET);
            var last = session.Next(DATATYPE.PACKETED_BARCODE_DATA);
            Assert.Equal(text, first.data + last.data);
            Assert.Equal("Code 128", last.symbology);
        }

        [Fact]
        public void Trigger_GivesPlainTextWhenDataIsUnpacketed()
        {
            using StandInSession session = new StandInSession("03:HELLO-128");
            Assert.True(session.Open());
            session.Scanner.ParameterSet("0xEE 0x00");
            session.Next(DATATYPE.ACK);
            session.Scanner.Trigger();
            Assert.Equal("HELLO-128", session.NextData(DATATYPE.UNPACKETED_BARCODE_DATA));
        }

        [Fact]
        public void FirmwareRevision_GivesTheRevisionText()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.FirmwareRevision();
            Assert.Equal(Revision, session.NextData(DATATYPE.REPLY_REVISION));
        }

        [Fact]
        public void GetParameters_GivesNumbersAndValues_AndRefusesLongText()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.GetParameters("0x05\n0xF0 0x30");
            Assert.Equal("05-00-F0-30-00", session.NextData(DATATYPE.PARAM_DATA));

            // With 51 numbers the library sends nothing and reports the message as an UNKNOWN
            // event.
            session.Scanner.GetParameters(string.Join("\n", Enumerable.Repeat("0x05", 51)));
            Assert.Equal("This software does not support sending packets larger than 251 bytes.", session.NextData(DATATYPE.UNKNOWN));
        }

        [Fact]
        public void ParameterSet_ValuesAreReadBack()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            // One line may hold several number and value pairs: 0x05 = 0x01 and 0xF0 0x30 = 0x03.
            session.Scanner.ParameterSet("0x05 0x01 0xF0 0x30 0x03");
            session.Next(DATATYPE.ACK);
            session.Scanner.GetParameters("0x05\n0xF0 0x30");
            Assert.Equal("05-01-F0-30-03", session.NextData(DATATYPE.PARAM_DATA));
        }

        [Fact]
        public void ParameterStore_RaisesParameterStoredEvent()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.ParameterStore("0x05 0x01 0xF0 0x30 0x03");
            Assert.Equal("Parameter Stored Event", session.NextData(DATATYPE.EVENT));
            session.Scanner.GetParameters("0x05\n0xF0 0x30");
            Assert.Equal("05-01-F0-30-03", session.NextData(DATATYPE.PARAM_DATA));
        }

        [Fact]
        public void ResetDefaults_ForgetsValuesAndRaisesDefaultsEvent()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.ParameterStore("0x05 0x01");
            session.Next(DATATYPE.EVENT);
            session.Scanner.ResetDefaults();
            Assert.Equal("Defaults Event", session.NextData(DATATYPE.EVENT));
            session.Scanner.GetParameters("0x05");
            Assert.Equal("05-00", session.NextData(DATATYPE.PARAM_DATA));
        }

        [Fact]
        public void CustomPackets_AreCalculatedAndSent_AndAWrongChecksumIsRefused()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            // Length 0x05 counts length, opcode, the host's 0x04 byte, status and one data byte.
            // The checksum is 0x10000 - (0x05 + 0xE6 + 0x04 + 0x00 + 0x01) = 0x10000 - 0xF0 =
            // 0xFF10.
            session.Scanner.CalculateCustomPacket("0xE6", "0x00", "0x01", out string length, out string checksum);
            Assert.Equal("0x05", length);
            Assert.Equal("0xFF 0x10", checksum);
            // Data that is not hex gives "00" and dashes in place of a length and checksum.
            session.Scanner.CalculateCustomPacket("0xE6", "0x00", "0xZZ", out length, out checksum);
            Assert.Equal("00", length);
            Assert.Equal("---- ----", checksum);

            session.Scanner.SendData("0xE6", "0x00", "0x01");
            session.Next(DATATYPE.ACK);
            session.Scanner.SendData(SSI_Scanner_Utilities.BEEP);
            // These are the same bytes CalculateCustomPacket worked out above.
            Assert.Equal("05-E6-04-00-01-FF-10", session.Next(DATATYPE.SENT_DATA).raw);
            session.Next(DATATYPE.ACK);
            session.Scanner.SendData(new byte[] { 0x05, 0xE6, 0x04, 0x00, 0x01, 0xFF, 0x11 });
            session.Next(DATATYPE.NAK);
            session.Scanner.SendData(new byte[] { 0x04, 0x01, 0x04, 0x00, 0xFF, 0xF7 });
            Assert.Equal("05-D1-00-00-02-FF-28", session.Next(DATATYPE.NAK).raw);
        }

        [Fact]
        public void Wake_SendsTheWakeByte()
        {
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.Wake();
            Assert.Equal("00", session.Next(DATATYPE.SENT_DATA).raw);
        }

        [Fact]
        public void CaptureImage_WritesTheImageTheScannerSent()
        {
            byte[] picture = Enumerable.Range(0, 700).Select(i => (byte)(i * 7)).ToArray();
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, picture);
            using StandInSession session = new StandInSession(file);
            Assert.True(session.Open());
            session.Scanner.ChangeImageType(IMAGE_TYPE.JPEG);
            session.Next(DATATYPE.ACK);
            session.Scanner.CaptureImage();
            Assert.Equal("Receiving Image:  700 bytes", session.NextData(DATATYPE.IMAGE));
            Assert.Equal("Image Transfer Complete.", session.NextData(DATATYPE.IMAGE));
            // The handler receives the file name, which is relative, so the file is written in the
            // working directory; its bytes must equal the picture exactly.
            Assert.True(session.Images.TryTake(out string image, TimeSpan.FromSeconds(30)));
            Assert.Equal("image.jpg", image);
            Assert.Equal(picture, File.ReadAllBytes(image));

            using StandInSession withoutImageHandler = new StandInSession(false, file);
            Assert.True(withoutImageHandler.Open());
            withoutImageHandler.Scanner.CaptureImage();
            Assert.Equal("Receiving Image:  700 bytes", withoutImageHandler.NextData(DATATYPE.IMAGE));
            Assert.Equal("Image Transfer Complete.", withoutImageHandler.NextData(DATATYPE.IMAGE));
            withoutImageHandler.Scanner.FirmwareRevision();
            Assert.Equal(Revision, withoutImageHandler.NextData(DATATYPE.REPLY_REVISION));
        }

        [Fact]
        public async Task FirmwareUpdate_LoadsTheFileAndReopensThePort()
        {
            // Three records, each the bytes 32, 0, 0, 0 followed by 32 data bytes; the file adds 8
            // zero bytes in front and 4 after.
            byte[] records = Enumerable.Range(0, 3).SelectMany(r => new byte[] { 32, 0, 0, 0 }.Concat(Enumerable.Range(0, 32).Select(i => (byte)(r + i)))).ToArray();
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[8].Concat(records).Concat(new byte[4]).ToArray());
            using StandInSession session = new StandInSession();
            Assert.True(session.Open());
            session.Scanner.FirmwareUpdate(file + ".missing", RATE._115200);
            Assert.Equal("Firmware File does not exist.", session.NextData(DATATYPE.FIRMWARE));

            // These fields are set directly, in place of the arguments, before the parameterless
            // FirmwareUpdate runs.
            session.Scanner.skipSsi = true;
            session.Scanner.firmwareFileToLoad = file;
            session.Scanner.firmwareLoadMaxRate = RATE._115200;
            session.Scanner.FirmwareUpdate();
            Assert.Equal("Loading Firmware: 115200 BAUD", session.NextData(DATATYPE.FIRMWARE));
            Assert.StartsWith("Firmware load successful.  Scanner will reboot.", session.NextData(DATATYPE.FIRMWARE));
            session.Scanner.FirmwareRevision();
            // The port is usable again after the load, so the revision request gets an answer.
            Assert.Equal(Revision, session.NextData(DATATYPE.REPLY_REVISION));

            await Task.Run(() => session.Scanner.FirmwareUpdate(file, RATE._153600)).WaitAsync(TimeSpan.FromSeconds(60));
            Assert.Equal("Loading Firmware: 9600 BAUD", session.NextData(DATATYPE.FIRMWARE));
            Assert.StartsWith("Firmware load successful.", session.NextData(DATATYPE.FIRMWARE));
        }

        [Fact]
        public void Logging_WritesWhatIsSentAndReceived()
        {
            // The log file is in the working directory and may remain from an earlier run, so it
            // is deleted first to make the Contains checks test only this run.
            File.Delete("SSI_Scanner_log.txt");
            using StandInSession session = new StandInSession();
            session.Scanner.logging = true;
            Assert.True(session.Open());
            session.Scanner.FirmwareRevision();
            session.Next(DATATYPE.REPLY_REVISION);
            session.Scanner.Close();
            string log = File.ReadAllText("SSI_Scanner_log.txt");
            // 0x10000 - (0x04 + 0xA3 + 0x04 + 0x00) = 0x10000 - 0xAB = 0xFF55.
            Assert.Contains("Data Sent: 04-A3-04-00-FF-55", log);
            Assert.Contains("Firmware Revision: " + Revision, log);
        }
    }
}
