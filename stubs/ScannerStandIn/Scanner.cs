// Stand-in for a Zebra SSI barcode scanner, not the device: it plays the scanner at the far
// end of a pseudo-terminal so that the Zebra_SSI_Scanner library can be run and tested here.
// Usage: ScannerStandIn <link path> [image file] [symbology hex:text ...]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ScannerStandIn
{
    /// <summary>
    /// Answers the SSI packets and firmware frames a host sends over a pseudo-terminal
    /// </summary>
    public class Scanner
    {
        #region libc

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern nint read(int fd, byte[] buffer, nint count);

        [DllImport("libc", SetLastError = true)]
        private static extern nint write(int fd, byte[] buffer, nint count);

        private const int O_RDWR = 0x2;
        private const int O_NOCTTY = 0x100;

        #endregion

        #region Fields

        /// <summary>
        /// The revision is a fixed text here, where a real scanner reports the revision of the
        /// firmware it runs.
        /// </summary>
        private const string Revision = "STANDIN-R01 1 1 ";
        private static readonly byte[] ACK = { 0x04, 0xD0, 0x00, 0x00, 0xFF, 0x2C };
        private static readonly byte[] NAK = { 0x05, 0xD1, 0x00, 0x00, 0x01, 0xFF, 0x29 };
        private static readonly byte[] Opcodes = { 0xA3, 0xC6, 0xC7, 0xC8, 0xE4, 0xE5, 0xE6, 0xE9, 0xEA, 0xEE, 0xF7 };

        private readonly int master;
        private readonly BlockingCollection<byte> received = new BlockingCollection<byte>();
        private readonly Dictionary<string, byte[]> parameters = new Dictionary<string, byte[]>();
        private readonly List<byte[]> barcodes = new List<byte[]>();
        private readonly byte[] image;
        private int nextBarcode;
        private bool snapshot;
        private DateTime lastSent;
        private int records;
        private int recordBytes;

        #endregion

        #region Start

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: ScannerStandIn <link path> [image file] [symbology hex:text ...]");
                Environment.Exit(2);
            }
            new Scanner(args).Run();
        }

        /// <summary>
        /// Opens the pseudo-terminal pair, keeps its terminal side open and links the path to it
        /// </summary>
        /// <param name="args">link path, then an image file and barcodes (08:012345678905)</param>
        public Scanner(string[] args)
        {
            foreach (string arg in args.Skip(1))
            {
                Match barcode = Regex.Match(arg, "^([0-9A-Fa-f]{2}):(.*)$", RegexOptions.Singleline);
                if (barcode.Success)
                {
                    barcodes.Add(Encoding.ASCII.GetBytes(barcode.Groups[2].Value).Prepend(Convert.ToByte(barcode.Groups[1].Value, 16)).ToArray());
                }
                else
                {
                    // The file's bytes are later sent unchanged, whatever image format the host
                    // has chosen, where a real imager encodes the picture it takes in that format.
                    image = File.ReadAllBytes(arg);
                }
            }

            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new IOException("Cannot open a pseudo-terminal, errno " + Marshal.GetLastPInvokeError());
            }
            string terminal = Marshal.PtrToStringAnsi(ptsname(master));
            if (open(terminal, O_RDWR | O_NOCTTY) < 0)
            {
                throw new IOException("Cannot open " + terminal + ", errno " + Marshal.GetLastPInvokeError());
            }
            File.Delete(args[0]);
            File.CreateSymbolicLink(args[0], terminal);
            Console.WriteLine("Scanner stand-in on " + terminal + ", linked at " + args[0]);
        }

        /// <summary>
        /// Reads what the host sends and answers it, for ever
        /// </summary>
        public void Run()
        {
            new Thread(ReadTerminal) { IsBackground = true }.Start();
            while (true)
            {
                int first = First(records > 0 ? 1000 : Timeout.Infinite);
                if (first < 0)
                {
                    Send(new byte[] { 0x04 });
                    Console.WriteLine("Flash write over: " + records + " records, " + recordBytes + " bytes");
                    records = 0;
                    recordBytes = 0;
                    continue;
                }
                byte[] packet = ReadPacket(first);
                if (packet == null) continue;
                if (first == 0x02) Frame(packet);
                else Handle(packet);
            }
        }

        #endregion

        #region Reading

        private void ReadTerminal()
        {
            byte[] buffer = new byte[1024];
            while (true)
            {
                nint count = read(master, buffer, buffer.Length);
                if (count <= 0) Thread.Sleep(10);
                for (int i = 0; i < count; i++) received.Add(buffer[i]);
            }
        }

        private int Next(int timeout)
        {
            return received.TryTake(out byte b, timeout) ? b : -1;
        }

        /// <summary>
        /// The first byte of the next packet, past the host's wake bytes; -1 on timeout
        /// </summary>
        private int First(int timeout)
        {
            int b;
            do b = Next(timeout); while (b == 0x00);
            return b;
        }

        /// <summary>
        /// The whole packet [length][...][checksum], or firmware frame [02][L][L-1 bytes][checksum]
        /// </summary>
        private byte[] ReadPacket(int first)
        {
            List<byte> packet = new List<byte> { (byte)first };
            int count = first + 2;
            if (first == 0x02)
            {
                int length = Next(1000);
                if (length < 0) return null;
                packet.Add((byte)length);
                count = length + 3;
            }
            while (packet.Count < count)
            {
                int b = Next(1000);
                if (b < 0) return null;
                packet.Add((byte)b);
            }
            Console.WriteLine("<- " + BitConverter.ToString(packet.ToArray()));
            return packet.ToArray();
        }

        #endregion

        #region Answers

        private void Handle(byte[] packet)
        {
            byte[] body = packet.Take(packet.Length - 2).ToArray();
            if (packet.Length < 6 || !Checksum(body).SequenceEqual(packet.Skip(body.Length)))
            {
                Send(NAK);
                return;
            }
            if (packet[1] == 0xD0 || packet[1] == 0xD1) return;
            // An opcode it doesn't know: NAK, cause 0x02 (bad context)
            if (Array.IndexOf(Opcodes, packet[1]) < 0)
            {
                Send(Build(0xD1, 0x00, new byte[] { 0x02 }));
                return;
            }
            Send(ACK);

            switch (packet[1])
            {
                case 0xA3:
                    byte[] revision = Encoding.ASCII.GetBytes(Revision);
                    Send(Build(0xA4, 0x00, revision.Concat(Checksum(revision)).ToArray()));
                    break;
                case 0xC6:
                    for (int i = 5; i + NumberLength(packet[i]) < body.Length; i += NumberLength(packet[i]) + 1)
                    {
                        byte[] entry = packet.Skip(i).Take(NumberLength(packet[i]) + 1).ToArray();
                        parameters[BitConverter.ToString(entry, 0, entry.Length - 1)] = entry;
                    }
                    if ((packet[3] & 0x08) != 0) Send(Build(0xF6, 0x00, new byte[] { 0x08 }));
                    break;
                case 0xC7:
                    List<byte> values = new List<byte>();
                    for (int i = 4; i < body.Length; i += NumberLength(packet[i]))
                    {
                        byte[] number = body.Skip(i).Take(NumberLength(packet[i])).ToArray();
                        if (number[0] == 0xFE) values.AddRange(parameters.Values.SelectMany(v => v));
                        else values.AddRange(parameters.TryGetValue(BitConverter.ToString(number), out byte[] entry) ? entry : number.Append((byte)0x00));
                    }
                    SendPackets(0xC6, new byte[] { 0xFF }, new byte[] { 0xFF }, values.ToArray(), false);
                    break;
                case 0xC8:
                    parameters.Clear();
                    Send(Build(0xF6, 0x00, new byte[] { 0x0A }));
                    break;
                case 0xF7:
                    snapshot = packet[4] == 0x01;
                    break;
                case 0xE4:
                    Decode();
                    break;
            }
        }

        /// <summary>
        /// Sends the image in snapshot mode, else the next barcode, packeted or plain
        /// </summary>
        private void Decode()
        {
            if (snapshot)
            {
                snapshot = false;
                if (image == null) return;
                byte[] header = new byte[10];
                header[0] = (byte)(image.Length >> 24);
                header[1] = (byte)(image.Length >> 16);
                header[2] = (byte)(image.Length >> 8);
                header[3] = (byte)image.Length;
                header[4] = parameters.TryGetValue("F0-30", out byte[] format) ? format[2] : (byte)0x00;
                SendPackets(0xB1, header, new byte[0], image, true);
            }
            else if (barcodes.Count > 0)
            {
                byte[] barcode = barcodes[nextBarcode++ % barcodes.Count];
                if (parameters.TryGetValue("EE", out byte[] packetFormat) && packetFormat[1] == 0x00) Send(barcode.Skip(1).ToArray());
                else SendPackets(0xF3, barcode.Take(1).ToArray(), barcode.Take(1).ToArray(), barcode.Skip(1).ToArray(), true);
            }
        }

        /// <summary>
        /// Answers a firmware frame: the ping and each record get a frame whose byte 7 is 0x00 (done),
        /// but a ping for a rate above 115200 (code 0x05), which it can't do: 0x01 (not ready)
        /// </summary>
        private void Frame(byte[] frame)
        {
            bool ping = frame.Length == 10 && frame.Skip(2).Take(5).SequenceEqual(new byte[] { 0x00, 0x06, 0x64, 0x00, 0x07 });
            if (!ping)
            {
                records++;
                recordBytes += frame.Length - 4;
            }
            byte[] reply = new byte[10];
            reply[0] = 0x02;
            reply[1] = 0x07;
            Array.Copy(frame, 2, reply, 2, Math.Min(5, frame.Length - 4));
            if (ping && frame[7] > 0x05) reply[7] = 0x01;
            Checksum(reply.Skip(1).Take(7).ToArray()).CopyTo(reply, 8);
            Send(reply, false);
        }

        #endregion

        #region Sending

        /// <summary>
        /// Sends data in as many packets as it needs, status 0x02 on all but the last
        /// </summary>
        private void SendPackets(byte opcode, byte[] firstHeader, byte[] header, byte[] data, bool waitForAck)
        {
            int offset = 0;
            do
            {
                byte[] head = offset == 0 ? firstHeader : header;
                int size = Math.Min(data.Length - offset, 0xFF - 4 - head.Length);
                bool last = offset + size >= data.Length;
                Send(Build(opcode, (byte)(last ? 0x00 : 0x02), head.Concat(data.Skip(offset).Take(size)).ToArray()));
                offset += size;
                if (!last && waitForAck)
                {
                    int first = First(5000);
                    byte[] answer = first < 0 ? null : ReadPacket(first);
                    if (answer == null || answer[1] != 0xD0) return;
                }
            }
            while (offset < data.Length);
        }

        private static byte[] Build(byte opcode, byte status, byte[] data)
        {
            byte[] body = new byte[] { (byte)(data.Length + 4), opcode, 0x00, status }.Concat(data).ToArray();
            return body.Concat(Checksum(body)).ToArray();
        }

        /// <summary>
        /// Two's complement of the byte sum, high byte first
        /// </summary>
        private static byte[] Checksum(byte[] bytes)
        {
            int checksum = (0x10000 - bytes.Sum(b => b)) & 0xFFFF;
            return new byte[] { (byte)(checksum >> 8), (byte)checksum };
        }

        /// <summary>
        /// Numbers below 0xF0 are one byte, F0/F1/F2 ones two, F8 ones three
        /// </summary>
        private static int NumberLength(byte first)
        {
            return first == 0xF8 ? 3 : (first >= 0xF0 && first <= 0xF2) ? 2 : 1;
        }

        /// <summary>
        /// Writes to the host, packets at least 0.3 s apart: the host reads one packet for each arrival of data
        /// </summary>
        private void Send(byte[] bytes, bool pause = true)
        {
            TimeSpan wait = lastSent.AddMilliseconds(300) - DateTime.Now;
            if (pause && wait > TimeSpan.Zero) Thread.Sleep(wait);
            write(master, bytes, bytes.Length);
            lastSent = DateTime.Now;
            Console.WriteLine("-> " + BitConverter.ToString(bytes));
        }

        #endregion
    }
}
