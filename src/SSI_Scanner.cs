/*
 * Drives a barcode scanner over a serial port using length-prefixed SSI packets. Public commands
 * pick or build a packet and push it through SendData. Bytes arriving on the port are framed in
 * sPort_DataReceived and classified in GotData, which ACKs or NAKs them and reports results
 * through gotDataEvent and gotImageEvent. Port settings live in private fields that can change
 * only while the port is closed, and Open applies them. While a multi-packet image is being
 * assembled, gettingImage makes Open, Close and the command methods return without acting.
 * FirmwareUpdate takes over the port, streams records from a file with a handshake per record,
 * then reopens the normal port at 9600 baud.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.IO;

namespace Zebra_SSI_Scanner
{
    /// <summary>
    /// One instance owns one serial port. Incoming data is handled on the SerialPort's DataReceived
    /// thread, so subscribers to gotDataEvent and gotImageEvent are called from that thread rather
    /// than from the thread that called Open.
    /// </summary>
    public class SSI_Scanner
    {
        #region Constructors

        /// <summary>
        /// Registers the code pages (Windows-1252) that the serial ports use
        /// </summary>
        static SSI_Scanner()
        {
            // Without this registration, Encoding.GetEncoding("Windows-1252") in Open and
            // FirmwareUpdate would throw on runtimes that ship only the core encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public SSI_Scanner()
        {
            // Defaults to 9600 baud, no parity, one stop bit and eight data bits, with no port
            // name. Open(out, out) therefore fails until SetPort supplies a name. The SerialPort
            // object is created here but not opened.
            logging = false;
            loadingFirmware = false;
            gettingImage = false;
            skipSsi = false;

            _Port = null;
            _Rate = RATE._9600;
            _Parity = PARITY.NONE;
            _StopBits = STOPBITS.ONE;
            _DataBits = DATABITS.EIGHT;

            sPort = new SerialPort();
        }

        public SSI_Scanner(string port, RATE rate, PARITY parity, STOPBITS stopbits, DATABITS databits, out bool result, out string message)
        {
            // Stores the settings and opens the port at once; result and message carry Open's
            // outcome. After a failure the instance is still usable: the SerialPort exists and the
            // setters accept changes while it is closed.
            logging = false;
            loadingFirmware = false;
            gettingImage = false;
            skipSsi = false;

            _Port = port;
            _Rate = rate;
            _Parity = parity;
            _StopBits = stopbits;
            _DataBits = databits;
            sPort = new SerialPort();
            Open(port, _Rate, _Parity, _StopBits, _DataBits, out result, out message);
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Set to null during FirmwareUpdate and replaced by a fresh instance afterwards; most
        /// public methods test it for null before anything else.
        /// </summary>
        private SerialPort sPort;    //Serial port used to communicate with Scanner
        /// <summary>
        /// Opened lazily by Log, and closed by Close only when logging is on.
        /// </summary>
        private StreamWriter logfile;       //Logfile writer

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting this to true will log all messages to/from the SSI scanner.  Logfile located in Program directory: SSI_Scanner_log.txt
        /// </summary>        
        public bool logging
        {
            get;
            set;
        }

        /// <summary>
        /// Firmware file path to upgrade firmware (this should be in a different location from the App's Install Directory
        /// </summary>
        public string firmwareFileToLoad
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the maximum safe baudrate for the firmware update. For machines connecting to scanner via USB use 115200.
        /// </summary>
        public RATE firmwareLoadMaxRate
        {
            get;
            set;
        }

        /// <summary>
        /// If the scanner is already in SSI mode, setting this to true will skip the "Enter SSI Mode" packet.
        /// </summary>
        public bool skipSsi;
        
        /// <summary>
        /// Port used to connect to the scanner (Windows specific:  Should be of form COMx)        
        /// </summary>       
        private string _Port;       

        /// <summary>
        /// Sets the rate to be used when connecting to the scanner
        /// </summary>              
        private RATE _Rate;

        /// <summary>
        /// Sets the parity to be used when connecting to the scanner
        /// </summary>  
        private PARITY _Parity;

        /// <summary>
        /// Sets the stopbits to be used when connecting to the scanner
        /// </summary>  
        private STOPBITS _StopBits;

        /// <summary>
        /// Sets the databits to be used when connecting to the scanner
        /// </summary>  
        private DATABITS _DataBits;

        #endregion

        #region Private Fields

        private byte[] customPacket;        //Used in GetOpcode
        private bool loadingFirmware;       //Flag that signals we're in the middle of loading firmware
        /// <summary>
        /// Holds the image being assembled. EnsureImageCapacity grows it, it is trimmed to
        /// currentImagePosition when the last packet arrives, and it is dropped when a packet would
        /// overrun the announced size.
        /// </summary>
        private byte[] imageBuffer;
        /// <summary>
        /// Total size announced in the first image packet; it is the upper bound for both the
        /// buffer and currentImagePosition.
        /// </summary>
        private long imgSize;
        /// <summary>
        /// Number of image bytes stored so far, which is also the write offset for the next
        /// continuation packet.
        /// </summary>
        private long currentImagePosition;
        /// <summary>
        /// Counts packets in the current image transfer; every 100th packet triggers a progress
        /// event.
        /// </summary>
        private int numImagePackets;
        /// <summary>
        /// True from the first valid image packet until the final one or an aborted transfer. While
        /// set, commands, Open and Close are refused, and SendData stops raising SENT_DATA.
        /// </summary>
        private bool gettingImage;
        /// <summary>
        /// Taken from bit 0x02 of the status byte of the latest barcode or parameter packet.
        /// GotDataEvent reads it to relabel those types as their MULTIPACKET variants.
        /// </summary>
        private bool multipacket = false;

        /// <summary>
        /// Milliseconds GotData sleeps around its ACKs. Only a positive value causes a sleep, so
        /// both 0 and -5 mean no delay.
        /// </summary>
        private int ackDelay = 0;
        #endregion

        #region SetPort, SetRate, SetParity, SetStopBits, SetDataBits, SetAckDelay, Open, Close

        /// <summary>
        /// Sets the Port on which the scanner will communicate.
        /// </summary>
        /// <param name="port">Serial port of the form COMx</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void SetPort(string port, out bool result, out string message)
        {
            // Settings take effect only at the next Open, so every setter refuses changes while
            // the port is open and otherwise stores the value and reports success.
            if (sPort.IsOpen)
            {
                result = false;
                message = "Port already open.  Cannot be changed.";
            }
            else
            {
                _Port = port;
                result = true;
                message = "Port set.";
                if (logging) Log("Port set: " + _Port);
            }
        }

        /// <summary>
        /// Sets the Rate in which the scanner will communicate
        /// </summary>
        /// <param name="rate">RATE enum type of baud rate</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void SetRate(RATE rate, out bool result, out string message)
        {
            // Any RATE is stored here, but Open maps only some values to a baud rate and uses 9600
            // for the rest, for example _153600.
            if (sPort.IsOpen)
            {
                result = false;
                message = "Port already open.  Cannot be changed.";
            }
            else
            {
                _Rate = rate;
                result = true;
                message = "Rate set";
                if (logging) Log("Rate set: " + _Rate.ToString());
            }
        }

        /// <summary>
        /// Sets the parity in which the scanner will communicate
        /// </summary>
        /// <param name="parity">PARITY enum type of parity</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void SetParity(PARITY parity, out bool result, out string message)
        {
            if (sPort.IsOpen)
            {
                result = false;
                message = "Port already open.  Cannot be changed.";
            }
            else
            {
                _Parity = parity;
                result = true;
                message = "Parity set";
                if (logging) Log("Parity set: " + _Parity.ToString());
            }
        }

        /// <summary>
        /// Sets the number of stopbits in which the scanner will communicate    
        /// </summary>
        /// <param name="stopbits">STOPBITS enum type</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void SetStopBits(STOPBITS stopbits, out bool result, out string message)
        {
            if (sPort.IsOpen)
            {
                result = false;
                message = "Port already open.  Cannot be changed.";
            }
            else
            {
                _StopBits = stopbits;
                result = true;
                message = "StopBits set";
                if (logging) Log("StopBits set: " + _StopBits.ToString());
            }
        }

        /// <summary>
        /// Sets the number of databits in which the scanner will communicate
        /// </summary>
        /// <param name="databits">DATABITS enum type</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void SetDataBits(DATABITS databits, out bool result, out string message)
        {
            if (sPort.IsOpen)
            {
                result = false;
                message = "Port already open.  Cannot be changed.";
            }
            else
            {
                _DataBits = databits;
                result = true;
                message = "DataBits set";
                if (logging) Log("DataBits set: " + _DataBits.ToString());
            }
        }

        /// <summary>
        /// Sets amount of delay after receiving a packet before sending the ACK
        /// </summary>
        /// <param name="delay">Delay in milliseconds</param>        
        public void SetAckDelay(int delay)
        {
            // No range check is made. For barcode, image and revision packets the sleep happens
            // before the ACK is sent.
            ackDelay = delay;
        }

        /// <summary>
        /// Opens the port for communication with the scanner based on Port, Rate, Parity, StopBits, and DataBits
        /// </summary>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void Open(out bool result, out string message)
        {
            // Reuses the stored settings. If sPort is null, the port is already open, or an image
            // or firmware transfer is running, it returns result false with an empty message; only
            // a null port name produces an explanatory message.
            result = false;
            message = "";

            if (sPort == null) return;
            if (sPort.IsOpen || loadingFirmware || gettingImage) return;

            if (_Port == null)
            {
                result = false;
                message = "Port not set.  Cannot open.";
                if (logging) Log("Error Opening Port:  Port varialbe not set.");
            }
            else Open(_Port, _Rate, _Parity, _StopBits, _DataBits, out result, out message);
        }

        /// <summary>
        /// Opens the port for communication with the scanner based on input parameters
        /// </summary>
        /// <param name="port">Serial port of the form COMx</param>
        /// <param name="rate">RATE enum, baud rate</param>
        /// <param name="parity">PARITY enum, parity</param>
        /// <param name="stopbits">STOPBITS enum, stop bits</param>
        /// <param name="databits">DATABITS enum, data bits</param>
        /// <param name="result">return value for success or failure</param>
        /// <param name="message">return value for additional message</param>
        public void Open(string port, RATE rate, PARITY parity, STOPBITS stopbits, DATABITS databits, out bool result, out string message)
        {
            // An already open port is reported as success without being touched, even when the
            // arguments differ from the current settings, because this check comes before the new
            // values are stored.
            result = false;
            message = "";

            if (sPort == null || loadingFirmware || gettingImage) return;
            if (sPort.IsOpen)
            {
                result = true;
                message = "Port already open.";
                return;
            }

            // The arguments are stored before the null check, so a call with a null port still
            // overwrites the rate, parity, stop bits and data bits that a later Open(out, out)
            // will use.
            _Port = port;
            _Rate = rate;
            _Parity = parity;
            _StopBits = stopbits;
            _DataBits = databits;
            if (_Port == null)
            {
                result = false;
                message = "Port not set.  You must set the Port first.";
            }
            else
            {
                #region Set up SerialPort
                sPort.PortName = _Port; 
                // Enum members map to rates explicitly. _153600 has no case here and falls through
                // default to 9600, although FirmwareUpdate handles it.
                switch (_Rate)
                {
                    case RATE._4800:
                        sPort.BaudRate = 4800;
                        break;
                    case RATE._9600:
                        sPort.BaudRate = 9600;
                        break;
                    case RATE._19200:
                        sPort.BaudRate = 19200;
                        break;
                    case RATE._38400:
                        sPort.BaudRate = 38400;
                        break;
                    case RATE._57600:
                        sPort.BaudRate = 57600;
                        break;
                    case RATE._115200:
                        sPort.BaudRate = 115200;
                        break;
                    case RATE._230400:
                        sPort.BaudRate = 230400;
                        break;
                    case RATE._460800:
                        sPort.BaudRate = 460800;
                        break;
                    case RATE._921600:
                        sPort.BaudRate = 921600;
                        break;
                    default:
                        sPort.BaudRate = 9600;
                        break;
                }

                switch (_Parity)
                {
                    case PARITY.NONE:
                        sPort.Parity = Parity.None;
                        break;
                    case PARITY.EVEN:
                        sPort.Parity = Parity.Even;
                        break;
                    case PARITY.ODD:
                        sPort.Parity = Parity.Odd;
                        break;
                    default:
                        sPort.Parity = Parity.None;
                        break;
                }

                switch (_StopBits)
                {
                    case STOPBITS.ONE:
                        sPort.StopBits = StopBits.One;
                        break;
                    case STOPBITS.TWO:
                        sPort.StopBits = StopBits.Two;
                        break;
                    default:
                        sPort.StopBits = StopBits.One;
                        break;
                }

                switch (_DataBits)
                {
                    case DATABITS.EIGHT:
                        sPort.DataBits = 8;
                        break;
                    case DATABITS.SEVEN:
                        sPort.DataBits = 7;
                        break;
                    default:
                        sPort.DataBits = 8;
                        break;
                }
                // Windows-1252 is a single-byte code page, so characters map one-to-one to bytes.
                // It depends on the provider registered in the static constructor.
                sPort.Encoding = Encoding.GetEncoding("Windows-1252");
                #endregion

                #region Open Serial Port
                try
                {
                    // Any exception from SerialPort.Open, such as a missing or busy port name,
                    // becomes result false instead of propagating to the caller.
                    sPort.Open();
                }
                catch
                {
                    result = false;
                    message = "Error Opening Port.";
                    if (logging) Log("Error Opening Port");
                    return;
                }

                if (sPort.IsOpen)
                {
                    // The receive handler is attached only after a successful open. FirmwareUpdate
                    // detaches it before discarding the port.
                    sPort.DataReceived += new SerialDataReceivedEventHandler(sPort_DataReceived);
                    result = true;
                    message = "Port Open.";
                    if (logging) Log("Port Open: " + _Port);
                }
                else
                {
                    result = false;
                    message = "Error Opening Port";
                    if (logging) Log("Error Opening Port");
                }
                #endregion
            }

        }

        /// <summary>
        /// Closes the serial port.
        /// </summary>
        public void Close()
        {
            // Refused during an image or firmware transfer. When logging is on, the log file is
            // closed after the closing message is written. The next Log call then recreates it,
            // and because StreamWriter replaces the file, the new log starts empty.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            sPort.Close();

            if (logging)
            {
                Log("Port " + _Port + " closed.");
                if (logfile != null)
                {
                    logfile.Close();
                    logfile = null;
                }
            }
        }

        #endregion

        #region Logger

        private void Log(string message)
        {
            // Creates SSI_Scanner_log.txt relative to the process's current directory, replacing
            // any existing file. AutoFlush writes each line out immediately. If the file cannot be
            // created, this message is dropped and the next call tries again.
            if (logfile == null)
            {
                try
                {                    
                    logfile = new StreamWriter("SSI_Scanner_log.txt");
                    logfile.AutoFlush = true;
                }
                catch (Exception)
                {
                    return;
                }
            }
            logfile.WriteLine(message);
        }
        
        #endregion

        #region Port Event

        /// <summary>
        /// Event handler when the scanner connected to the serial port sends data
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="e">event arguments</param>
        private void sPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            #region Check Port
            // Runs on the SerialPort event thread. Each call frames at most one packet from the
            // buffered bytes and hands it to GotData.
            if (sPort == null || !sPort.IsOpen) return;
            if (sPort.BytesToRead == 0) return;
            #endregion

            // The 50 ms pause lets more of the packet arrive before its first bytes are inspected.
            Thread.Sleep(50);
            byte[] data;
            // The first byte is the packet length. A zero first byte ends the call without
            // reporting anything.
            int count = sPort.ReadByte();
            byte[] partial = new byte[3];

            partial[0] = Convert.ToByte(count);

            if (partial[0] == 0)
            {
                return;
            }

            // Up to two more bytes are read, but only if they are already buffered. Any that are
            // missing stay 0, which sends the packet into the length-based branch below.
            if (sPort.BytesToRead > 0)
            {
                partial[1] = Convert.ToByte(sPort.ReadByte());
                if (sPort.BytesToRead > 0)
                {
                    partial[2] = Convert.ToByte(sPort.ReadByte());
                }
            }

            // A zero third byte together with a first byte other than 0x02 is treated as a
            // length-prefixed packet. Anything else is collected by waiting instead of by length.
            if ((partial[2] == 0) && (partial[0] != 0x02))
            {
                #region Standard answer with count
                // The length byte counts every byte except the two trailing checksum bytes. For
                // example, a length of 0x05 gives a 7-byte packet: five counted bytes followed by
                // the checksum.
                count += 2;
                data = new byte[count];

                partial.CopyTo(data, 0);
                int position = 3;
                int waits = 0;

                // Reads until the packet is complete or until 200 empty polls of 5 ms (about one
                // second) have passed. On timeout the unread tail stays zero, and the short packet
                // is still passed to GotData.
                while (position < count)
                {
                    if (waits > 200)
                    {
                        break;
                    }

                    if (sPort == null)
                    {
                        return;
                    }

                    if (sPort.BytesToRead == 0)
                    {
                        System.Threading.Thread.Sleep(5);
                        waits++;
                    }
                    else
                    {
                        data[position] = Convert.ToByte(sPort.ReadByte());
                        position++;
                    }
                }
                #endregion
            }
            else
            {
                #region Event or PAP
                // These packets carry no usable length, so the handler waits 500 ms and takes
                // whatever is buffered. The result is the three bytes already read followed by
                // those.
                Thread.Sleep(500);
                int bytes = sPort.BytesToRead;
                Byte[] others = new Byte[bytes];
                sPort.Read(others, 0, bytes);
                count = bytes + partial.Length;

                data = new byte[count];
                partial.CopyTo(data, 0);
                if (bytes > 0) others.CopyTo(data, 3);

                #endregion
            }
            // GotData runs synchronously on this thread, so any ACK or NAK it sends goes out
            // before this handler returns.
            GotData(data);
        }
        #endregion

        #region GotData Event
        /// <summary>
        /// Handles the data packets received from the scanner
        /// </summary>
        /// <param name="data">the datapacket just received</param>
        private void GotData(byte[] data)
        {
            // Dispatches on data[1]. Image packets are reassembled here and raise only IMAGE and
            // image-file events. Every other packet that passes its checks ends in a single
            // gotDataEvent call carrying the text, symbology and hex dump. A failed checksum is
            // answered with NAK and nothing is reported.
            DATATYPE type = DATATYPE.UNKNOWN;
            string dataToSend = "";
            string symbology = "";
            // BitConverter output takes the form "AA-BB-CC". It is computed before any branch, so
            // the packet is logged and reported exactly as received.
            string rawData = BitConverter.ToString(data);            

            if (logging) Log(rawData);
            if (data.Length == 0)
            {
                SendData(SSI_Scanner_Utilities.ACK);
                if (ackDelay > 0) Thread.Sleep(ackDelay);
                if (logging) Log("ACK sent");
            }
            else if (data[1] == 0xB1)
            {
                #region Image

                #region Check Checksum
                // Image packets are checked even mid-transfer. A failed checksum sends a NAK but
                // leaves the transfer state as it was.
                if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                {
                    SendData(SSI_Scanner_Utilities.NAK);
                    if (logging) Log("Invalid checksum");
                    return;
                }
                #endregion
                if (logging) Log("Image packet");

                // A first packet carries a header: bytes 4–7 hold the total size in big-endian
                // order and the image data starts at byte 14, with two checksum bytes at the end.
                // So 16 bytes of every first packet are not image data.
                if (!gettingImage)
                {
                    if (data.Length < 16)
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid image packet");
                        return;
                    }

                    byte[] sizeBytes = new byte[4] { data[4], data[5], data[6], data[7] };
                    // BitConverter reads in host order, so on little-endian machines the bytes are
                    // reversed first. For example, 00 00 10 00 becomes 4096.
                    if (BitConverter.IsLittleEndian) Array.Reverse(sizeBytes);

                    long announcedSize = BitConverter.ToInt32(sizeBytes, 0);
                    // Rejects a size smaller than the data already in this packet, so the copy
                    // below cannot exceed imgSize. ToInt32 turns sizes with the top bit set into
                    // negative numbers, and those fail this check too.
                    if (announcedSize < data.Length - 16)
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid image size: " + announcedSize);
                        return;
                    }

                    gettingImage = true;
                    currentImagePosition = 0;
                    numImagePackets = 0;

                    imgSize = announcedSize;
                    if (logging) Log("Getting Image - Size:  " + imgSize);

                    GotDataEvent(DATATYPE.IMAGE, "Receiving Image:  " + imgSize + " bytes", "", "");

                    // Example: a 100-byte first packet yields 84 image bytes copied from offset
                    // 14, and currentImagePosition becomes 84. The buffer starts at exactly that
                    // size and grows as later packets arrive.
                    imageBuffer = new byte[data.Length - 16];
                    Array.Copy(data, 14, imageBuffer, 0, data.Length - 16);
                    currentImagePosition = data.Length - 16;
                }
                else
                {
                    // Continuation packets have a 4-byte header and 2 checksum bytes, so a
                    // 250-byte packet adds 244 image bytes. A packet that would pass imgSize
                    // aborts the whole transfer and clears all image state. The next image packet
                    // is then treated as a new first packet.
                    if (data.Length < 6 || currentImagePosition + (data.Length - 6) > imgSize)
                    {
                        currentImagePosition = 0;
                        numImagePackets = 0;
                        gettingImage = false;
                        imageBuffer = null;
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid image packet");
                        return;
                    }

                    EnsureImageCapacity(currentImagePosition + (data.Length - 6));
                    Array.Copy(data, 4, imageBuffer, currentImagePosition, data.Length - 6);
                    currentImagePosition += data.Length - 6;
                }

                numImagePackets++;

                // This is an estimate based on 244 data bytes per packet, i.e. a 250-byte
                // continuation packet.
                if (numImagePackets % 100 == 0) GotDataEvent(DATATYPE.IMAGE, "Receiving Image:  " + numImagePackets * 244 + " bytes received...", "", "");    //Approximately data transferred

                // A status byte below 0x02 marks the last packet. It is ACKed, the buffer is
                // trimmed to the bytes actually received, the state is reset and GotImageEvent
                // runs. gettingImage is cleared first, so commands issued from a gotImageEvent
                // subscriber are not refused.
                if (data[3] < 0x02)
                {                                 
                    if (ackDelay > 0) Thread.Sleep(ackDelay);
                    SendData(SSI_Scanner_Utilities.ACK);
                    GotDataEvent(DATATYPE.IMAGE, "Image Transfer Complete.", "", "");
                    if (imageBuffer.Length != currentImagePosition) Array.Resize(ref imageBuffer, (int)currentImagePosition);
                    currentImagePosition = 0;
                    numImagePackets = 0;
                    gettingImage = false;
                    if (logging) Log("Image Transfer Complete.");
                    GotImageEvent(imgSize, ref imageBuffer);                    
                }
                else
                {
                    if (ackDelay > 0) Thread.Sleep(ackDelay);
                    SendData(SSI_Scanner_Utilities.ACK);                    
                    if (logging) Log("ACK image Sent");
                }
                #endregion

            }
            else
            {
                #region All other packets
                // Each branch below sets type and dataToSend, then falls through to the single
                // gotDataEvent call at the end, unless a failed checksum returns early.
                if (data[1] == 0xD0)
                {
                    #region ACK
                    #region Check Checksum
                    if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid checksum");
                        return;
                    }
                    #endregion

                    type = DATATYPE.ACK;
                    if (logging) Log("ACK received");
                    #endregion
                }
                else if (data[1] == 0xD1)
                {
                    #region NAK
                    // NAK packets are reported without a checksum check and without a reply.
                    type = DATATYPE.NAK;
                    if (logging) Log("NAK received");
                    #endregion
                }
                else if (data[1] == 0xF3)
                {
                    #region Barcode
                    #region Check Checksum
                    if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid checksum");
                        return;
                    }
                    #endregion

                    // DecodeData fills symbology and the text. Bit 0x02 of the status byte means
                    // more parts follow. The final part, which has the bit clear, resets
                    // multipacket and so is reported with the plain PACKETED_BARCODE_DATA type.
                    type = DATATYPE.PACKETED_BARCODE_DATA;
                    SSI_Scanner_Utilities.DecodeData(data, out symbology, out dataToSend);
                    if ((data[3] & 0x02) == 0x02)
                    {
                        multipacket = true;
                    }
                    else
                    {
                        if (multipacket)
                        {
                            multipacket = false;
                        }
                    }
                    if (ackDelay > 0) Thread.Sleep(ackDelay);
                    SendData(SSI_Scanner_Utilities.ACK);
                    if (logging) Log("Barcode Data: " + dataToSend + "\t" + symbology);
                    #endregion
                }
                else if (data[1] == 0xF6)
                {
                    #region Event
                    #region Check Checksum
                    if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        if (logging) Log("Invalid checksum");
                        return;
                    }
                    #endregion

                    type = DATATYPE.EVENT;
                    // data[4] selects the event text. An unlisted code is reported with its
                    // decimal value; for example, 0x11 gives "Unknown Event: 17".
                    switch (data[4])
                    {
                        case 0x03:
                            dataToSend = "Boot Event";
                            break;
                        case 0x01:
                            dataToSend = "Decode Event";
                            break;
                        case 0x0A:
                            dataToSend = "Defaults Event";
                            break;
                        case 0x07:
                            dataToSend = "Entry Error Event";
                            break;
                        case 0x0F:
                            dataToSend = "Num Expected Event";
                            break;
                        case 0x08:
                            dataToSend = "Parameter Stored Event";
                            break;
                        case 0x20:
                            dataToSend = "System Failure Event";
                            break;
                        case 0x21:
                            dataToSend = "Over Temp Event";
                            break;
                        default:
                            dataToSend = "Unknown Event: " + data[4];
                            break;
                    }
                    if (logging) Log("Event: " + dataToSend);
                    #endregion
                }
                else if (data[1] == 0xA4)
                {
                    #region Revision

                    #region Check Checksum
                    if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        return;
                    }
                    #endregion

                    // The revision text comes from GetRevision and is ACKed before being reported
                    // as REPLY_REVISION. A failed checksum here is NAKed without a log line.
                    dataToSend = SSI_Scanner_Utilities.GetRevision(data);
                    type = DATATYPE.REPLY_REVISION;
                    if (ackDelay > 0) Thread.Sleep(ackDelay);
                    SendData(SSI_Scanner_Utilities.ACK);
                    if (logging) Log("Firmware Revision: " + dataToSend);
                    #endregion
                }
                else if (data[1] == 0xC6)
                {
                    #region Params
                    #region Check Checksum
                    if (!SSI_Scanner_Utilities.ValidateChecksum(data))
                    {
                        SendData(SSI_Scanner_Utilities.NAK);
                        return;
                    }
                    #endregion

                    // Parameter replies use the same bit 0x02 continuation rule as barcodes, and
                    // the last part is again reported with the plain PARAM_DATA type.
                    dataToSend = SSI_Scanner_Utilities.GetParamData(data);
                    type = DATATYPE.PARAM_DATA;
                    if ((data[3] & 0x02) == 0x02)
                    {
                        multipacket = true;
                    }
                    else
                    {
                        if (multipacket)
                        {
                            multipacket = false;
                        }

                    }
                    if (logging) Log("Parameters Received: " + dataToSend);
                    #endregion
                }
                else
                {
                    #region Unpacketed barcode data
                    // Any other opcode is treated as plain text: the whole buffer, including the
                    // length byte, is decoded as ASCII. Encoding.ASCII turns bytes above 0x7F into
                    // '?'.
                    type = DATATYPE.UNPACKETED_BARCODE_DATA;
                    dataToSend = Encoding.ASCII.GetString(data);
                    if (logging) Log("Unpacketed data: " + dataToSend);
                    #endregion
                }

                // GotDataEvent applies the multipacket relabeling using the flag value just
                // updated by the branch above.
                GotDataEvent(type, dataToSend, symbology, rawData);
                #endregion
            }
        }

        /// <summary>
        /// Grows the image buffer as packets arrive, never beyond the announced image size
        /// </summary>
        /// <param name="needed">number of bytes the buffer must hold</param>
        private void EnsureImageCapacity(long needed)
        {
            // Doubles the buffer to limit resizes, but never beyond imgSize. Example: buffer 84,
            // needed 328 gives max(328, 168) = 328; buffer 300, needed 544 gives max(544, 600) =
            // 600. GotData checks that needed does not exceed imgSize first, so the cap never
            // leaves the buffer too small.
            if (imageBuffer.Length >= needed) return;
            long newSize = Math.Min(Math.Max(needed, (long)imageBuffer.Length * 2), imgSize);
            Array.Resize(ref imageBuffer, (int)newSize);
        }
        #endregion

        #region SendData

        /// <summary>
        /// Used to ACK and NAK scanner
        /// </summary>
        /// <param name="send">array of Byte[] to be sent to the scanner</param>
        public void SendData(byte[] send)
        {
            // Writes the packet as given, so callers must supply a complete packet including its
            // checksum. Each call first writes a single 0x00 byte and waits 250 ms, so it blocks
            // at least that long. It does not check gettingImage, because GotData uses it to ACK
            // and NAK image packets; only the SENT_DATA event is suppressed then.
            if (sPort == null) return;
            if (loadingFirmware || !sPort.IsOpen) return;

            byte[] hostPacket = new byte[1] { 0x00 };
            sPort.Write(hostPacket, 0, 1);
            System.Threading.Thread.Sleep(250);
            sPort.Write(send, 0, send.Length);
            string rawData = BitConverter.ToString(send);
            if (logging) Log("Data Sent: " + rawData);
            if (!gettingImage) GotDataEvent(DATATYPE.SENT_DATA, "", "", rawData);
        }

        /// <summary>
        /// Used for sending a custom packet opcode to the scanner
        /// </summary>
        /// <param name="opcode">scanner opcode</param>
        /// <param name="statusByte">scanner status byte</param>
        /// <param name="payload">packet payload</param>
        public void SendData(String opcode, String statusByte, String payload)
        {
            // Builds the packet from text in the form "0xNN 0xNN". CalcCustomPacket returns the
            // length and checksum in the same form, and 0x04 is inserted after the opcode.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            String length, cksum;            
            SSI_Scanner_Utilities.CalcCustomPacket(opcode, statusByte, payload, out length, out cksum);
            
            string cmd = length + opcode + "0x04" + statusByte + payload + cksum;
            // With spaces removed, every byte is exactly four characters, so the byte count is the
            // length divided by four. For example, "0x05" + "0xC6" becomes "0x050xC6": 8
            // characters, 2 bytes.
            cmd = cmd.Replace(" ", "");
            byte[] sendbytes = new Byte[cmd.Length / 4];
            int cbyte = 0;
            int pos = 0;

            while (pos < cmd.Length)
            {
                // Each byte is the two hex digits after an 'x', searched from just past the
                // previous one. When no 'x' is left, IndexOf returns -1 and pos becomes 0, which
                // ends the loop.
                pos = cmd.IndexOf("x", pos) + 1;
                if (pos <= 0)
                {
                    break;
                }

                string thisbyte = cmd.Substring(pos, 2);
                sendbytes[cbyte] = System.Convert.ToByte(thisbyte, 16);
                cbyte++;
            }
            // Unlike the byte-array overload, this one raises no SENT_DATA event.
            byte[] hostPacket = new Byte[1] { 0x00 };
            sPort.Write(hostPacket, 0, 1);
            System.Threading.Thread.Sleep(250);
            sPort.Write(sendbytes, 0, sendbytes.Length);

            if (logging) Log("Data Sent: " + BitConverter.ToString(sendbytes));
        }

        #endregion

        #region Trigger, TriggerRelease, FirmwareRevision, GetParams, CalcCustomPacket, ResetDefaults, Wake, ASCII Overrides, CaptureImage
        /// <summary>
        /// Sends a trigger to the scanner
        /// </summary>
        public void Trigger()
        {
            // START_SESSION goes through SendData, so a SENT_DATA event follows. Decoded barcodes
            // arrive later through gotDataEvent on the receive thread.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;
            SendData(SSI_Scanner_Utilities.START_SESSION);
            if (logging) Log("Trigger sent");            
        }

        /// <summary>
        /// Sends a trigger release to the scanner.  Only necessary if 'cont decode' mode
        /// </summary>
        public void TriggerRelease()
        {
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;
            SendData(SSI_Scanner_Utilities.STOP_SESSION);
            if (logging) Log("Trigger Release sent");           
        }

        /// <summary>
        /// Queries scanner for firmware revision
        /// </summary>
        public void FirmwareRevision()
        {
            // The reply arrives asynchronously as an opcode 0xA4 packet, which GotData reports as
            // REPLY_REVISION.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;
            SendData(SSI_Scanner_Utilities.REQUEST_REVISION);
            if (logging) Log("Firmware revision queried");            
        }

        /// <summary>
        /// Requests the scanner send configuration parameters
        /// </summary>
        /// <param name="parameters">Parameters to request, seperated by commas</param>
        public void GetParameters(string parameters)
        {
            // The 251 limit is checked against the length of the input string. An over-long
            // request is reported as an UNKNOWN event and nothing is sent. Replies arrive as
            // opcode 0xC6 packets, reported as PARAM_DATA.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            if (parameters.Length > 251)
            {
                GotDataEvent(DATATYPE.UNKNOWN, "This software does not support sending packets larger than 251 bytes.", "", "");
                return;
            }

            byte[] packet = SSI_Scanner_Utilities.BuildGetParamPacket(parameters);
            SendData(packet);
        }

        /// <summary>
        /// Sets temporary parameter changes on scanner
        /// </summary>
        /// <param name="parameters">Parameters and values, seperated by a comma.  (0=value,1=value)</param>
        public void ParameterSet(string parameters)
        {
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            // The status byte is the only difference from ParameterStore: 0x00 here, 0x08 there.
            SendParameters(parameters, 0x00);
            if (logging) Log("Temp Parameters sent: " + parameters);
        }

        /// <summary>
        /// Sets permanent parameter changes on scanner
        /// </summary>
        /// <param name="parameters">Parameters and values, seperated by a comma.  (0=value,1=value)</param>
        public void ParameterStore(string parameters)
        {
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            SendParameters(parameters, 0x08);
            if (logging) Log("Perm Parameters sent: " + parameters);
        }

        /// <summary>
        /// Used to send an actual sendparams packet with param and value
        /// set in string[], ex. param[0]=0, val[0]=0x00.  passed in in [payload]
        /// statusByte defines temp or perm.
        /// </summary>
        private void SendParameters(string parameters, byte statusByte)
        {
            // Port-state checks are left to the callers and to SendData; the packet format comes
            // entirely from BuildSendParamPacket.
            byte[] packet = SSI_Scanner_Utilities.BuildSendParamPacket(parameters, statusByte);
            SendData(packet);
        }

        /// <summary>
        /// Calculates a custom packet for determining opcode length and checksum
        /// </summary>
        /// <param name="opcode">scanner opcode</param>
        /// <param name="statusByte">scanner status byte</param>
        /// <param name="payload">packet payload</param>
        /// <param name="length">returns length of packet</param>
        /// <param name="checksum">returns checksum of opcode</param>
        public void CalculateCustomPacket(string opcode, string statusByte, string payload, out string length, out string checksum)
        {
            // Both outputs stay empty strings when the port is closed or a transfer is running,
            // even though the calculation itself does not touch the port.
            length = "";
            checksum = "";
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            SSI_Scanner_Utilities.CalcCustomPacket(opcode, statusByte, payload, out length, out checksum);
        }

        /// <summary>
        /// Resets the scanner to defaults
        /// </summary>
        public void ResetDefaults()
        {
            if (sPort == null) return;
            if (!sPort.IsOpen) return;
            if (gettingImage || loadingFirmware) return;
            SendData(SSI_Scanner_Utilities.RESET_DEFAULTS);
            if (logging) Log("Reset Defaults sent");
        }

        /// <summary>
        /// Used to wake the scanner after SSI_GOOD_NIGHT
        /// </summary>
        public void Wake()
        {
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;
            SendData(SSI_Scanner_Utilities.WAKE);
            if (logging) Log("Wake sent");
        }

        /// <summary>
        /// Updates the firmware on the scanner
        /// </summary>
        public void FirmwareUpdate()
        {
            // Uses firmwareFileToLoad and firmwareLoadMaxRate, and does nothing while the file
            // path is null. An unset rate is _4800, the enum default, which the overload maps to
            // 9600.
            if (sPort == null) return;
            if (gettingImage || loadingFirmware || !sPort.IsOpen) return;

            if (firmwareFileToLoad != null)
            {
                FirmwareUpdate(firmwareFileToLoad, firmwareLoadMaxRate);
            }            
        }

        /// <summary>
        /// Updates the firmware on the scanner
        /// </summary>
        /// <param name="firmwareFile">Full path to firmware file, usually APP_DATA</param>
        /// <param name="maxRate">Maximum rate for firmware update</param>
        public void FirmwareUpdate(string firmwareFile, RATE maxRate)
        {
            // Runs on the calling thread and blocks it for the whole transfer. For an existing
            // file that means at least 2.5 s of fixed waits, plus 8 s unless skipSsi is set, then
            // one handshake per record. Progress and errors are reported only as FIRMWARE events.
            if (sPort == null) return;
            if (gettingImage || loadingFirmware) return;
            if (!sPort.IsOpen) return;
                        
            DateTime start = DateTime.Now;


            #region Check File
            // A missing file is reported, and the normal port is left open and untouched.
            if (!File.Exists(firmwareFile))
            {
                GotDataEvent(DATATYPE.FIRMWARE, "Firmware File does not exist.", "", "");                
            }
            else
            {
                #endregion

                #region Enter SSI Mode and Close scanner port
                // Unless skipSsi is set, FLASH_MODE is sent over the normal port, followed by an 8
                // s pause before that port is given up.
                if (!skipSsi)
                {
                    // Enable WDT disable host msgs.  //Packet sent by SSI 1.3 software
                    SendData(SSI_Scanner_Utilities.FLASH_MODE);
                    System.Threading.Thread.Sleep(8000);
                }

                // Detaching the handler stops GotData from parsing anything during the transfer.
                // With sPort null, most public methods return at once until the port is recreated
                // at the end.
                sPort.DataReceived -= sPort_DataReceived;
                sPort.Close();
                sPort = null;
                System.Threading.Thread.Sleep(500);
                #endregion

                #region Open Firmware File
                bool waiting = false;
                bool finished = true;
                int x;

                // The whole file is read into memory, and records are taken from it by offset
                // below.
                byte[] firmware = File.ReadAllBytes(firmwareFile);
                if (logging) Log("firmware file read. bytes: " + firmware.Length);
                #endregion

                #region Set up Port to Send Firmware

                // A separate port on the same name always starts at 9600 baud, with the SerialPort
                // default of 8 data bits. The faster rate is used only after the scanner accepts
                // the ping.
                SerialPort fwPort = new SerialPort();
                fwPort.PortName = _Port;
                fwPort.BaudRate = 9600;
                fwPort.Parity = Parity.None;
                fwPort.StopBits = StopBits.One;
                fwPort.Encoding = Encoding.GetEncoding("Windows-1252");
                
                fwPort.Open();
                System.Threading.Thread.Sleep(20);
                if (!fwPort.IsOpen)
                {
                    if (logging) Log("fwPort did not open");
                    return;
                }
                #endregion

                #region Read X$, send Ping packet, get response
                System.Threading.Thread.Sleep(2000);
                byte newrate = 0x00;
                int newbaud = 9600;

                // newrate is the rate code placed in the ping, and newbaud the port speed used
                // once the scanner accepts it. _4800 and any other unlisted value keep code 0x00
                // and 9600 baud.
                switch (maxRate)
                {
                    case RATE._9600:
                        newbaud = 9600;
                        newrate = 0x00;
                        break;
                    case RATE._19200:
                        newbaud = 19200;
                        newrate = 1;
                        break;
                    case RATE._38400:
                        newbaud = 38400;
                        newrate = 2;
                        break;
                    case RATE._57600:
                        newbaud = 57600;
                        newrate = 3;
                        break;
                    case RATE._115200:
                        newbaud = 115200;
                        newrate = 5;
                        break;
                    case RATE._153600:
                        newbaud = 153600;
                        newrate = 6;
                        break;
                    case RATE._230400:
                        newbaud = 230400;
                        newrate = 8;
                        break;
                    case RATE._460800:
                        newbaud = 460800;
                        newrate = 9;
                        break;
                    case RATE._921600:
                        newbaud = 921600;
                        newrate = 16;
                        break;
                    default:
                        newbaud = 9600;
                        break;
                }

                // Ping packet //Packet sent by SSI 1.3 software
                byte[] pingpacket = new byte[] { 7, 0, 6, 100, 0, 7, 0 };
                // Byte 6 carries the rate code. The checksum covers only these seven bytes, and
                // the leading 2 is added outside them, giving 1 + 7 + 2 = 10 bytes.
                pingpacket[6] = newrate;
                byte[] pingchecksum = SSI_Scanner_Utilities.GetChecksum(pingpacket);
                byte[] sendpacket = new byte[10];
                sendpacket[0] = 2;
                pingpacket.CopyTo(sendpacket, 1);
                pingchecksum.CopyTo(sendpacket, 8);
                fwPort.Write(sendpacket, 0, 10);
                if (logging) Log("Ping packet: " + BitConverter.ToString(sendpacket));

                finished = false;
                x = 0;

                bool ready = false;
                byte[] response = new byte[10];
                int bytecount = 0;

                // Waits up to 500 idle polls of 10 ms (about 5 s) for a reply. Once bytes appear,
                // exactly 10 are read. A reply with byte 7 equal to 0 accepts the rate, and the
                // port is reopened at newbaud. Any other 10-byte reply keeps the loop waiting, and
                // a short reply ends it.
                while (!finished)
                {
                    if (fwPort.BytesToRead == 0)
                    {
                        if (x == 500)
                        {
                            finished = true;
                            if (logging) Log("Timed out waiting for 1st response");
                        }
                        System.Threading.Thread.Sleep(10);
                        x++;
                    }
                    else
                    {
                        x = 0;
                        bytecount = 0;
                        while (bytecount < 10)
                        {
                            if (fwPort.BytesToRead > 0)
                            {
                                response[bytecount++] = (byte)fwPort.ReadByte();
                            }
                            else
                            {
                                if (x > 100)
                                {
                                    // bytecount 100 marks a timeout: it ends the read loop and
                                    // fails the == 10 test below. The same marker is used in the
                                    // later loops.
                                    bytecount = 100;
                                    if (logging) Log("FW1 timed out.");
                                }
                                System.Threading.Thread.Sleep(5);
                                x++;
                            }
                        }
                        if (bytecount == 10)
                        {
                            if (logging) Log("Response packet 10 bytes " + BitConverter.ToString(response));
                            if (response[7] == 0)
                            {
                                fwPort.Close();
                                System.Threading.Thread.Sleep(25);
                                fwPort.BaudRate = newbaud;
                                fwPort.Open();
                                if (logging) Log("Reopened port at rate: " + fwPort.BaudRate);
                                finished = true;
                                ready = true;
                            }
                        }
                        else
                        {
                            if (logging) Log("Error.  Response packet: " + BitConverter.ToString(response));
                            finished = true;
                        }
                    }
                }
                #endregion

                #region Handle Invalid Response
                // When the first ping fails, the rate code steps down one level per pass, with a 2
                // s wait each time. From code 5 the resends go 57600, 38400, 19200, then 9600
                // twice, because the pass that meets code 0 sets finished but still sends a ping.
                // A short reply stops the stepping at once.
                if (!ready)
                {
                    if (logging) Log("Not ready to go.");
                    finished = false;
                    while (!finished)
                    {
                        switch (newrate)
                        {
                            case 0x00:
                                finished = true;
                                break;
                            case 0x01:
                                newbaud = 9600;
                                newrate = 0x00;
                                break;
                            case 0x02:
                                newbaud = 19200;
                                newrate = 0x01;
                                break;
                            case 0x03:
                                newbaud = 38400;
                                newrate = 0x02;
                                break;
                            case 0x05:
                                newbaud = 57600;
                                newrate = 0x03;
                                break;
                            case 0x08:
                                newbaud = 153600;
                                newrate = 0x06;
                                break;
                            case 0x09:
                                newbaud = 230400;
                                newrate = 0x08;
                                break;
                            case 0x10:
                                newbaud = 460800;
                                newrate = 0x09;
                                break;
                            default:
                                newbaud = 9600;
                                newrate = 0x00;
                                break;
                        }

                        pingpacket[6] = newrate;



                        pingchecksum = SSI_Scanner_Utilities.GetChecksum(pingpacket);

                        pingpacket.CopyTo(sendpacket, 1);
                        pingchecksum.CopyTo(sendpacket, 8);

                        fwPort.Write(sendpacket, 0, 10);
                        if (logging) Log("Ping Packet: " + BitConverter.ToString(sendpacket));

                        waiting = true;
                        x = 0;
                        while (waiting)
                        {
                            if (fwPort.BytesToRead == 0)
                            {
                                if (x == 200) waiting = false;
                                System.Threading.Thread.Sleep(10);
                                x++;
                            }
                            else
                            {
                                x = 0;
                                bytecount = 0;
                                while (bytecount < 10)
                                {
                                    if (fwPort.BytesToRead > 0)
                                        response[bytecount++] = (byte)fwPort.ReadByte();
                                    else
                                    {
                                        if (x > 100) bytecount = 100;
                                        System.Threading.Thread.Sleep(5);
                                        x++;
                                    }
                                }

                                if (bytecount == 10)
                                {
                                    if (logging) Log("Response Packet: " + BitConverter.ToString(response));
                                    if (response[7] == 0)
                                    {
                                        fwPort.Close();
                                        fwPort.BaudRate = newbaud;
                                        fwPort.Open();
                                        System.Threading.Thread.Sleep(25);
                                        if (logging) Log("Reopened port at rate: " + fwPort.BaudRate);
                                        waiting = false;
                                        finished = true;
                                        ready = true;
                                    }
                                }
                                else
                                {
                                    finished = true;
                                }

                            }
                        }
                    }
                }

                // Reaching here without ready means every ping pass failed. Only this event is
                // raised, and the code then goes straight to cleanup.
                if (!ready)
                {
                    GotDataEvent(DATATYPE.FIRMWARE, "Barcode scanner did not respond to Ping.", "", "");
                }
                #endregion

                #region Send Firmware
                if (ready)
                {
                    if (logging) Log("Ready to go.");
                    GotDataEvent(DATATYPE.FIRMWARE, "Loading Firmware: " + fwPort.BaudRate + " BAUD", "", "");
                    finished = false;
                    // Records start at offset 8. firmware[offset] is the record length; that byte
                    // and the three after it are skipped, then length data bytes follow. Each
                    // record is sent as [2][length+1][data][2 checksum bytes]. For example, a
                    // length of 10 gives a 14-byte packet and advances offset by 14.
                    int offset = 8;
                    int packetnum = 0;

                    while (!finished)
                    {

                        // Ends once offset is within 4 bytes of the end of the file.
                        if (offset >= firmware.Length - 4)
                        {
                            finished = true;
                        }
                        else
                        {
                            if (logging) Log("Building packet: " + packetnum);
                            int length = firmware[offset];
                            if (logging) Log("Record length: " + length);
                            byte[] tosend = new byte[length + 4];
                            offset += 4;
                            tosend[1] = (byte)(length + 1);
                            Array.Copy(firmware, offset, tosend, 2, length);
                            // When packet bytes 4 and 6 are 0x64 and 0x04, byte 7 is set to 3
                            // before the checksum is taken, so the checksum covers the changed
                            // value.
                            if (tosend[4] == 0x64 && tosend[6] == 0x04) tosend[7] = 3;
                            // As with the ping, the checksum is taken while byte 0 and the two
                            // final bytes are still zero. The leading 2 and the checksum are
                            // written afterwards.
                            pingchecksum = SSI_Scanner_Utilities.GetChecksum(tosend);
                            tosend[0] = 2;

                            Array.Copy(pingchecksum, 0, tosend, tosend.Length - 2, 2);
                            packetnum++;

                            if (packetnum % 100 == 0)
                            {
                                GotDataEvent(DATATYPE.FIRMWARE, "Packet: " + packetnum++, "", "");
                            }
                            fwPort.Write(tosend, 0, length + 4);

                            offset += length;
                            waiting = true;
                            x = 0;

                            // Each record waits up to 1500 idle polls of 10 ms (about 15 s) for a
                            // 10-byte reply. A reply with byte 7 at most 0x0F releases the next
                            // record, and other 10-byte replies keep it waiting. A timeout stops
                            // the load with a FIRMWARE event.
                            while (waiting)
                            {
                                bytecount = 0;
                                if (fwPort.BytesToRead == 0)
                                {
                                    if (x == 1500)
                                    {
                                        waiting = false;
                                        GotDataEvent(DATATYPE.FIRMWARE, "Timeout loading firmware.", "", "");
                                        if (logging) Log("Timeout loading firmware.");
                                        finished = true;
                                        bytecount = 100;
                                    }
                                    System.Threading.Thread.Sleep(10);
                                    x++;
                                }
                                else
                                {
                                    x = 0;
                                    while (bytecount < 10)
                                    {
                                        if (fwPort.BytesToRead > 0)
                                        {
                                            response[bytecount++] = (byte)fwPort.ReadByte();
                                        }
                                        else
                                        {
                                            if (x > 100)
                                            {
                                                if (logging) Log("Timout");
                                                bytecount = 100;
                                                GotDataEvent(DATATYPE.FIRMWARE, "Timeout loading firmware.", "", "");
                                                waiting = false;
                                                finished = true;
                                            }

                                            if (logging) Log("Sleeping 5");
                                            System.Threading.Thread.Sleep(5);
                                            x++;
                                        }
                                    }

                                    if (bytecount == 10)
                                    {
                                        if (logging) Log("Response packet: " + BitConverter.ToString(response));
                                        if ((response[7] >= 0) && (response[7] <= 0x0F))
                                        {
                                            waiting = false;
                                        }
                                    }
                                    else
                                    {
                                        waiting = false;
                                        finished = true;
                                        if (logging) Log("Error.  Response Packet: " + BitConverter.ToString(response));
                                        GotDataEvent(DATATYPE.FIRMWARE, "Error loading firmware.  Bad response.", "", "");
                                    }
                                }
                            }
                        }
                    }

                    #region Last response packet
                    // bytecount above 99 means the load ended on a timeout or bad reply, so this
                    // final wait is skipped. Otherwise up to 720 idle polls of 250 ms (about 3
                    // minutes) are allowed. bytecount is not advanced here, so every byte lands in
                    // response[0], and the first 0x04 received counts as success.
                    waiting = true;
                    if (bytecount > 99) waiting = false;
                    x = 0;
                    bytecount = 0;

                    while (waiting)
                    {
                        if (fwPort.BytesToRead > 0)
                        {
                            response[bytecount] = (byte)fwPort.ReadByte();
                            if (response[0] == 0x04)
                            {
                                DateTime done = DateTime.Now;
                                // The elapsed time is built from the differences of the minute,
                                // second and millisecond fields, and shown as m:ss.fff.
                                int min = done.Minute - start.Minute;
                                int sec = done.Second - start.Second;
                                int ms = done.Millisecond - start.Millisecond;
                                if (ms < 0) ms += 1000;
                                string output = string.Format("{0}:{1:00}.{2:000}", min, sec, ms);

                                GotDataEvent(DATATYPE.FIRMWARE, "Firmware load successful.  Scanner will reboot.    Time elapsed: " + output, "", "");
                                waiting = false;
                            }
                        }
                        else
                        {
                            if (x > 720)
                            {
                                bytecount = 100;
                                GotDataEvent(DATATYPE.FIRMWARE, "Timeout waiting for flash write.", "", "");
                                waiting = false;
                            }
                            System.Threading.Thread.Sleep(250);
                            x++;
                        }
                    }
                    #endregion
                }
                #endregion

                #region Cleanup FW port, Reopen normal port

                // The normal port is rebuilt at 9600 baud, keeping the stored name, parity, stop
                // bits and data bits. A new SerialPort is needed because Open returns at once
                // while sPort is null.
                firmware = null;
                fwPort.Close();
                fwPort = null;

                _Rate = SSI_Scanner.RATE._9600;
                sPort = new SerialPort();
                bool r;
                string m;
                Open(out r, out m);
                #endregion

            }
        }

        /// <summary>
        /// Triggers an image capture
        /// </summary>
        public void CaptureImage()
        {
            // The capture packet and START_SESSION are sent 2 s apart. With the 250 ms pause
            // inside each SendData, the call blocks for about 2.5 s. The image then arrives as
            // opcode 0xB1 packets handled in GotData.
            if (sPort == null) return;
            if (loadingFirmware || gettingImage || !sPort.IsOpen) return;

            //Lowlevel:362 - Use this packet to set "Capture Image"
            byte[] packet = new byte[] { 0x05, 0xF7, 0x04, 0x00, 0x01, 0xFE, 0xFF };
            SendData(packet);

            System.Threading.Thread.Sleep(2000);

            SendData(SSI_Scanner_Utilities.START_SESSION);
        }

        /// <summary>
        /// Changes the image type captured by the scanner
        /// </summary>
        /// <param name="type">JPEG, TIFF, or BMP</param>
        public void ChangeImageType(IMAGE_TYPE type)
        {
            if (sPort == null) return;
            if (gettingImage || loadingFirmware || !sPort.IsOpen) return;

            // A type outside these three sends nothing. The chosen format does not change
            // GotImageEvent, which always writes image.jpg.
            switch (type)
            {
                case IMAGE_TYPE.BMP:
                    SendData(SSI_Scanner_Utilities.IMAGE_FORMAT_BMP);
                    break;
                case IMAGE_TYPE.TIFF:
                    SendData(SSI_Scanner_Utilities.IMAGE_FORMAT_TIFF);
                    break;
                case IMAGE_TYPE.JPEG:
                    SendData(SSI_Scanner_Utilities.IMAGE_FORMAT_JPEG);
                    break;
            }
        }
        #endregion

        #region GotData Events

        /// <summary>
        /// List of possible data packet types sent by scanner
        /// </summary>
        public enum DATATYPE
        {
            ACK,
            NAK,
            PACKETED_BARCODE_DATA,
            UNPACKETED_BARCODE_DATA,
            EVENT,
            REPLY_REVISION,
            PARAM_DATA,
            /// <summary>
            /// Raised by SendData(byte[]) for each packet sent while no image is being received,
            /// with rawData holding the hex dump.
            /// </summary>
            SENT_DATA,
            /// <summary>
            /// Used as GotData's starting value and for the over-length message from GetParameters.
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// GotData never chooses the two MULTIPACKET values directly; GotDataEvent substitutes
            /// them while multipacket is set.
            /// </summary>
            PACKETED_BARCODE_DATA_MULTIPACKET,
            PARAM_DATA_MULTIPACKET,
            /// <summary>
            /// FIRMWARE and IMAGE events carry progress or status text in dataToSend, with empty
            /// symbology and raw data.
            /// </summary>
            FIRMWARE,
            IMAGE
        }

        /// <summary>
        /// GotData Event Handler
        /// </summary>
        /// <param name="datatype">Data packet type</param>
        /// <param name="dataToSend">data-only</param>
        /// <param name="symbology">Barcode symbology</param>
        /// <param name="rawData">raw data-code 128 bar code could require multiple calls to GotData because of large return</param>
        public delegate void GotDataEventHandler(DATATYPE datatype, String dataToSend, String symbology, String rawData);
        
        /// <summary>
        /// Raised when significant events occur that need to be communicated
        /// </summary>
        public event GotDataEventHandler gotDataEvent;

        /// <summary>
        /// Used to raise GotData message with a new data packet
        /// </summary>
        /// <param name="datatype">Data packet type</param>
        /// <param name="dataToSend">data-only</param>
        /// <param name="symbology">Barcode symbology</param>
        /// <param name="rawData">raw data-code 128 bar code could require multiple calls to GotData because of large return</param>
        public void GotDataEvent(DATATYPE datatype, string dataToSend, string symbology, string rawData)
        {
            // Rewrites PACKETED_BARCODE_DATA and PARAM_DATA to their MULTIPACKET variants while
            // multipacket is set. Exceptions thrown by subscribers are caught and discarded, as is
            // the NullReferenceException from invoking the event with no subscribers. So a failing
            // handler cannot break the receive path or a firmware load.
            if (this == null) return;
            if (multipacket)
            {
                if (datatype == DATATYPE.PACKETED_BARCODE_DATA) datatype = DATATYPE.PACKETED_BARCODE_DATA_MULTIPACKET;
                if (datatype == DATATYPE.PARAM_DATA) datatype = DATATYPE.PARAM_DATA_MULTIPACKET;
            }

            try
            {
                gotDataEvent(datatype, dataToSend, symbology, rawData);
            }
            catch
            {
            }
        }

        #endregion

        #region GotImage Event

        /// <summary>
        /// GotImage Event Handler
        /// </summary>
        /// <param name="filename">Path of image created</param>
        public delegate void GotImageEventHandler(string filename);

        /// <summary>
        /// Raised when a new image is received from the scanner
        /// </summary>
        public event GotImageEventHandler gotImageEvent;

        /// <summary>
        /// Used to raise GotImage message with a new image
        /// </summary>
        /// <param name="size">Size of image in bytes</param>
        /// <param name="image">Image as a byte array</param>
        public void GotImageEvent(long size, ref byte[] image)
        {
            if (this == null) return;

            // Writes the bytes to image.jpg in the current directory, replacing any earlier image,
            // then passes that fixed path to subscribers. The file is written even when no one is
            // subscribed.
            FileStream fs = new FileStream("image.jpg", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(image, 0, image.Length);
            bw.Flush();
            bw.Close();


            gotImageEvent?.Invoke("image.jpg");
        }

        #endregion

        #region Enums
        /// <summary>
        /// Open and FirmwareUpdate map these members by name, not by numeric value. Order matters
        /// only because _4800, the first member, is the value of an unset RATE property.
        /// </summary>
        public enum RATE
        {
            _4800,
            _9600,
            _19200,
            _38400,
            _57600,
            _115200,
            _153600,
            _230400,
            _460800,
            _921600
        }

        public enum PARITY
        {
            NONE,
            EVEN,
            ODD
        }

        public enum STOPBITS
        {
            ONE,
            TWO
        }

        /// <summary>
        /// SEVEN comes first, so default(DATABITS) is SEVEN; both constructors set EIGHT
        /// explicitly.
        /// </summary>
        public enum DATABITS
        {
            SEVEN,
            EIGHT
        }

        public enum IMAGE_TYPE
        {
            JPEG,
            TIFF,
            BMP
        }
        #endregion
    }
}
