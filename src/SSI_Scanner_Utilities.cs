/*
 * Builds outgoing scanner frames from hex text, computes and checks their two-byte checksums, cuts
 * payloads out of received frames, and turns code bytes and parameter ids into display text.
 * Frames built from "0xHH" token text share one layout: a length byte counting every byte before
 * the checksum, an opcode, the fixed byte 0x04, a status byte, the payload, and then the high and
 * low checksum bytes from GetChecksum. BuildSendParamPacket, BuildGetParamPacket and
 * CalcCustomPacket each parse bytes by walking the text from one 'x' to the next, and each passes
 * the finished frame to GetChecksum. DecodeData, GetRevision and GetParamData go the other way,
 * cutting a received frame at fixed offsets and dropping its trailing bytes. No method keeps state
 * between calls, so they can be called in any order; the only shared data are the public prebuilt
 * frames at the end.
 */
using System;

namespace Zebra_SSI_Scanner
{
    /// <summary>
    /// Declared static, so it cannot be instantiated and every member is reached through the class
    /// name.
    /// </summary>
    public static class SSI_Scanner_Utilities
    {
        /// <summary>Converts the data byte array into strings of symbology and barcode data</summary>
        /// <param name="data">The data returned from the scanner to be converted</param> 
        /// <param name="symbology">The outputted symbology of the barcode</param> 
        /// <param name="barcodeData">The outputted durable (encoded) barcode data</param> 
        public static void DecodeData(byte[] data, out string symbology, out string barcodeData)
        {
            // Byte 4 of a received decode frame is read as the symbology code; data shorter than
            // five bytes throws here, before any copying starts.
            symbology = GetSymbology(data[4]);

            // The barcode text is everything after the five-byte header up to, but not including,
            // the last two bytes, so its length is data.Length - 7. For a 12-byte frame that is 5
            // bytes, indices 5 to 9, with indices 10 and 11 left out. A frame of exactly 7 bytes
            // gives an empty string, while a 5- or 6-byte frame makes the size negative and the
            // allocation throws.
            byte[] barcode = new byte[data.Length - 7];
            for (int i = 0; i < data.Length - 7; i++)
            {
                // Source index i + 5 skips the header; the loop bound alone keeps the trailing two
                // bytes out of the copy.
                barcode[i] = data[i + 5];
            }

            // Each byte becomes one character; a byte above 0x7F becomes '?' through the ASCII
            // encoder's default replacement, so non-ASCII barcode content is not preserved.
            barcodeData = System.Text.Encoding.ASCII.GetString(barcode);
        }

        /// <summary>Returns a string description of the byte symbol passed as a parameter</summary>
        /// <param name="symbol">The input symbol as a byte</param> 
        public static string GetSymbology(byte symbol)
        {
            // Maps the code byte that DecodeData reads at index 4 to a display name; any byte not
            // listed, zero included, falls to "Unknown symbol", so the result is never null or
            // empty.
            switch (symbol)
            {
                case 0x2D:
                    return "Aztec";
                case 0x2E:
                    return "Aztec Rune";
                case 0x16:
                    return "Bookland";
                case 0x72:
                    return "Code 2 of 5";
                case 0x02:
                    return "Codabar";
                case 0x0C:
                    return "Code 11";
                case 0x03:
                    return "Code 128";
                case 0x12:
                    return "Code 16K";
                case 0x20:
                    return "Code 32";
                case 0x01:
                    return "Code 39";
                case 0x13:
                    return "Code 39 Full ASCII";
                case 0x07:
                    return "Code 93";
                // The CC-A composites take 0x51 to 0x58 and the CC-B composites 0x61 to 0x68, with
                // the partner symbology in the same order in both runs; CC-C at 0x59 does not
                // follow that pattern.
                case 0x51:
                    return "Composite (CC-A + EAN-128)";
                case 0x52:
                    return "Composite (CC-A + EAN-13)";
                case 0x53:
                    return "Composite (CC-A + EAN-8)";
                case 0x54:
                    return "Composite (CC-A + DataBar Expanded)";
                case 0x55:
                    return "Composite (CC-A + DataBar Limited)";
                case 0x56:
                    return "Composite (CC-A + DataBar-14)";
                case 0x57:
                    return "Composite (CC-A + UPC-A)";
                case 0x58:
                    return "Composite (CC-A + UPC-E)";
                case 0x61:
                    return "Composite (CC-B + EAN-128)";
                case 0x62:
                    return "Composite (CC-B + EAN-13)";
                case 0x63:
                    return "Composite (CC-B + EAN-8)";
                case 0x64:
                    return "Composite (CC-B + DataBar Expanded)";
                case 0x65:
                    return "Composite (CC-B + DataBar Limited)";
                case 0x66:
                    return "Composite (CC-B + DataBar-14)";
                case 0x67:
                    return "Composite (CC-B + UPC-A)";
                case 0x68:
                    return "Composite (CC-B + UPC-E)";
                case 0x59:
                    return "Composite (CC-C + EAN-128)";
                case 0x17:
                    return "Coupon Code";
                case 0x38:
                    return "Cue CAT Code";
                case 0x04:
                    return "Discrete 2 of 5";
                case 0x1B:
                    return "Data Matrix";
                case 0x0F:
                    return "GS1-128";
                case 0xC2:
                    return "GS1 QR";
                // Add-on variants sit 0x40 and 0x80 above their base code: EAN-13 is 0x0B, EAN-13
                // + 2 is 0x4B and EAN-13 + 5 is 0x8B. The EAN-8, UPC-A, UPC-E and UPC-E1 entries
                // follow the same spacing, for example UPC-A at 0x08, 0x48 and 0x88.
                case 0x0B:
                    return "EAN-13";
                case 0x4B:
                    return "EAN-13 + 2";
                case 0x8B:
                    return "EAN-13 + 5";
                case 0x0A:
                    return "EAN-8";
                case 0x4A:
                    return "EAN-8 + 2";
                case 0x8A:
                    return "EAN-8 + 5";
                case 0x2F:
                    return "French Lottery";
                case 0x32:
                    return "GS1 DataBar Expanded";
                case 0x31:
                    return "GS1 DataBar Limited";
                case 0x30:
                    return "GS1 DataBar-14";
                case 0xC1:
                    return "GS1 Datamatrix";
                case 0xB7:
                    return "Han Xin";
                case 0x05:
                    return "IATA";
                case 0x19:
                    return "ISBT-128";
                case 0x21:
                    return "ISBT Concatenated";
                case 0x36:
                    return "ISSN";
                case 0x06:
                    return "ITF";
                case 0x73:
                    return "Korean 2 of 5";
                case 0x9A:
                    return "Macro Micro PDF";
                case 0x28:
                    return "Macro PDF";
                case 0x39:
                    return "Matrix 2 of 5";
                case 0x25:
                    return "Maxicode";
                case 0x1A:
                    return "Micro PDF";
                case 0x1D:
                    return "Micro PDF CCA";
                case 0x2C:
                    return "Micro QR Code";
                case 0x0E:
                    return "MSI";
                case 0x99:
                    return "MultiPacket";
                case 0x18:
                    return "NW7";
                case 0xA0:
                    return "OCRB";
                case 0x11:
                    return "PDF-417";
                case 0x1F:
                    return "Planet (US)";
                case 0x23:
                    return "Postal Australia";
                case 0x24:
                    return "Dutch Postal";
                case 0x22:
                    return "Japan Postal";
                case 0x27:
                    return "UK Postal";
                case 0x26:
                    return "Postbar";
                case 0x1E:
                    return "Postnet (US)";
                case 0x1C:
                    return "QR Code";
                case 0x37:
                    return "Scanlet Webcode";
                case 0x5A:
                    return "TLC-39";
                case 0x15:
                    return "Trioptic";
                case 0x08:
                    return "UPC-A";
                case 0x48:
                    return "UPC-A + 2";
                case 0x88:
                    return "UPC-A + 5";
                case 0x09:
                    return "UPC-E";
                case 0x49:
                    return "UPC-E + 2";
                case 0x89:
                    return "UPC-E + 5";
                case 0x10:
                    return "UPC-E1";
                case 0x50:
                    return "UPC-E1 + 2";
                case 0x90:
                    return "UPC-E1 + 5";
                default:
                    return "Unknown symbol";
            }
        }

        /// <summary>Gets the revision of the reader attached</summary>
        /// <param name="data">The data returned from the scanner</param> 
        public static string GetRevision(byte[] data)
        {
            // Unlike DecodeData, this trims four bytes from each end: the copy starts at index 4
            // and holds data.Length - 8 bytes. For a 20-byte reply it keeps indices 4 to 15 and
            // drops 16 to 19. A reply shorter than 8 bytes makes the size negative and the
            // allocation throws.
            byte[] significantData = new byte[data.Length - 8];
            for (int i = 0; i < significantData.Length; i++)
            {
                // Index i + 4 starts the copy right after the four leading bytes; no byte is set
                // aside as a code here, unlike DecodeData.
                significantData[i] = data[i + 4];
            }

            // Returned as raw ASCII with no trimming, so any padding bytes in the window come back
            // as characters.
            return System.Text.Encoding.ASCII.GetString(significantData);
        }

        /// <summary>Gets the parameter data from a params send packet</summary>
        /// <param name="data">The data returned from the scanner</param> 
        public static string GetParamData(byte[] data)
        {
            // Uses the same window as DecodeData, from index 5 up to the last two bytes, so a
            // 10-byte reply yields 3 bytes; fewer than 7 bytes makes the size negative and throws.
            byte[] significantData = new byte[data.Length - 7];
            for (int i = 0; i < significantData.Length; i++)
            {
                significantData[i] = data[i + 5];
            }

            // BitConverter writes uppercase hex pairs joined by hyphens, so {0x8C, 0x02} becomes
            // "8C-02"; an empty window returns an empty string.
            return System.BitConverter.ToString(significantData);
        }

        /// <summary>Constructs and returns an SSI packet to send parameters</summary>
        /// <param name="paramText">The full parameter string</param> 
        public static byte[] BuildSendParamPacket(string paramText, byte status)
        {
            // Text too short to hold a parameter
            if (paramText.Length < 2)
            {
                // Zero- or one-character input returns these two bytes as they stand, with no
                // length byte layout and no checksum appended, unlike both paths below. A null
                // paramText throws at the Length check above.
                byte[] resetDefaults = { 0, 0 };
                return resetDefaults;
            }

            byte[] packet;
            // Only text that begins with the lowercase prefix "0x" is parsed; "0X", leading spaces
            // or any other start goes to the else branch.
            if (paramText.Substring(0, 2).Equals("0x"))
            {
                // Strip out whitespace and line breaks
                string Data = paramText.Replace(" ", "");
                // Only spaces and \n are removed; a \r from \r\n line endings stays in Data and
                // counts toward Data.Length below.
                Data = Data.Replace("\n", "");

                // Each token is four characters, "0x" plus two hex digits, so Data.Length / 4
                // counts the payload bytes and 5 adds the header written below. For "0x50 0x01",
                // Data is "0x500x01", 8 characters, giving 2 + 5 = 7. The division truncates, so
                // tokens of any other width leave the size out of step with the number of bytes
                // the loop writes.
                int packetSize = Data.Length / 4 + 5;

                packet = new byte[packetSize];
                // The length byte counts the frame without its checksum, which is packet.Length
                // itself; Convert.ToByte throws OverflowException once that passes 255, that is,
                // above 250 payload tokens.
                packet[0] = Convert.ToByte(packetSize);
                packet[1] = 0xC6;
                packet[2] = 0x04;
                // The caller's status byte fills slot 3 and 0xFF fills slot 4, so the parsed
                // parameter bytes begin at index 5.
                packet[3] = status;
                packet[4] = 0xFF;

                // j is the next free slot in packet, starting right after the five-byte header.
                int j = 5;
                for (int i = 0; i < Data.Length; i++)
                {
                    // i jumps to the character after the next 'x', the first hex digit of the next
                    // token; when no 'x' is left, IndexOf returns -1 and i becomes 0. The for
                    // loop's own i++ then steps onto the second digit, so the next search starts
                    // inside the current token and still finds the following 'x'.
                    i = Data.IndexOf("x", i) + 1;
                    if (i == 0) { break; } //exit loop since no other "x" was found
                    // The two characters after 'x' are read as base 16; a non-hex digit throws
                    // FormatException, and an 'x' with fewer than two characters after it throws
                    // from Substring.
                    string Hexnum = Data.Substring(i, 2);
                    packet[j] = Convert.ToByte(Hexnum, 16);
                    j++;
                }
            }
            else
            {
                // Text without the "0x" prefix produces the bytes {0x00, 0x02}; after the checksum
                // step the method returns {0x00, 0x02, 0xFF, 0xFE}, since the sum 0x0002 negates
                // to 0xFFFE.
                packet = new byte[2];
                packet[0] = 0;
                packet[1] = 0x02;
            }


            // Both branches meet here: the result is the frame followed by a checksum over all of
            // its bytes, the length byte included. Tracing "0xF0 0x30 0x03" with status 0 gives
            // {0x08, 0xC6, 0x04, 0x00, 0xFF, 0xF0, 0x30, 0x03} and checksum 0xFD 0x0C, which is
            // exactly IMAGE_FORMAT_BMP below.
            byte[] sendPacket = new byte[packet.Length + 2];
            Array.Copy(packet, sendPacket, packet.Length);

            // GetChecksum returns the high byte first and the low byte second, and they are
            // appended in that order.
            byte[] checksum = GetChecksum(packet);
            sendPacket[packet.Length] = checksum[0];
            sendPacket[packet.Length + 1] = checksum[1];

            return sendPacket;
        }

        /// <summary>Constructs and returns an SSI packet to get parameters</summary>
        /// <param name="paramText">The full parameter string</param> 
        public static byte[] BuildGetParamPacket(string paramText)
        {
            // Strip out spaces and the 0xF4 prefix
            string Data = paramText.Replace(" ", "");
            // Replace removes "0xF4" wherever it appears in the text, not only at a line start, so
            // a line such as "0xF4 0xD0 ..." is afterwards parsed as if it began with "0xD0".
            // Newlines are kept because the loop below uses them to separate one parameter from
            // the next.
            Data = Data.Replace("0xF4", "");

            // Gathers the id tokens of every line, still as "0xHH" text; they are turned into
            // bytes only after the loop.
            string BarcodeParam = "";

            int i = 0;
            // Each pass handles one line: the first token's two hex digits at i + 2 and i + 3
            // decide how many tokens make up the id, those tokens are copied, and the rest of the
            // line is skipped by jumping past the next \n. The digit checks are case-sensitive, so
            // a lowercase "f" always takes the one-token path.
            while (i < Data.Length)
            {
                // One token, 4 characters, is taken when the first byte is 0xFE or its first hex
                // digit is not F; a line "0x8C0x02" contributes "0x8C" and its value token is
                // dropped. Fewer than four characters from i makes Substring throw.
                if (Data.Substring(i + 2, 2).Equals("FE") || !Data.Substring(i + 2, 1).Equals("F"))
                {
                    BarcodeParam += Data.Substring(i, 4);
                    // IndexOf searches from the start of the current line, so it finds that line's
                    // own \n, and i then points at the first character of the next line.
                    i = Data.IndexOf("\n", i) + 1;

                }
                else if (!Data.Substring(i + 2, 2).Equals("F8"))
                {
                    // Any other first byte starting with F, except 0xF8, takes two tokens, 8
                    // characters: the prefix byte and the byte after it, so "0xF0 0x30 0x01"
                    // contributes "0xF00x30".
                    BarcodeParam += Data.Substring(i, 8);
                    i = Data.IndexOf("\n", i) + 1;
                }
                else
                {
                    // A first byte of 0xF8 takes three tokens, 12 characters.
                    BarcodeParam += Data.Substring(i, 12);
                    i = Data.IndexOf("\n", i) + 1;
                }
                // After the last line no \n is left, so i becomes 0 and the loop exits here; when
                // the text ends with \n, i instead equals Data.Length and the while condition ends
                // the loop.
                if (i == 0) { break; } //exit loop since no other line break was found
            }

            // BarcodeParam holds only four-character tokens, so its length / 4 is the number of id
            // bytes, plus a 4-byte header with no 0xFF slot. Tracing "0x8C 0x02\n0xF0 0x30 0x01":
            // BarcodeParam is "0x8C0xF00x30", 12 characters, so the size is 3 + 4 = 7 and the
            // frame is {0x07, 0xC7, 0x04, 0x00, 0x8C, 0xF0, 0x30}. Empty input gives just the
            // header {0x04, 0xC7, 0x04, 0x00}.
            int getPacketSize = BarcodeParam.Length / 4 + 4;
            byte[] getPacket = new byte[getPacketSize];
            getPacket[0] = Convert.ToByte(getPacketSize);
            getPacket[1] = 0xC7;
            getPacket[2] = 0x04;
            // Slot 3 is set to 0 here; this builder takes no status argument, unlike
            // BuildSendParamPacket.
            getPacket[3] = 0x00;

            int j = 4;
            for (int i2 = 0; i2 < BarcodeParam.Length; i2++)
            {
                // Same 'x'-to-'x' walk as in BuildSendParamPacket, with i2 as the cursor and j
                // filling slots from index 4; i2 becomes 0 once no 'x' remains.
                i2 = BarcodeParam.IndexOf("x", i2) + 1;
                if (i2 == 0) { break; } //exit loop since no other "x" was found
                string Hexnum = BarcodeParam.Substring(i2, 2);
                getPacket[j] = Convert.ToByte(Hexnum, 16);
                j++;
            }

            byte[] sendPacket = new byte[getPacket.Length + 2];
            Array.Copy(getPacket, sendPacket, getPacket.Length);

            // The checksum covers all of getPacket, its length byte included, and is appended high
            // byte first.
            byte[] checksum = GetChecksum(getPacket);
            sendPacket[getPacket.Length] = checksum[0];
            sendPacket[getPacket.Length + 1] = checksum[1];

            return sendPacket;
        }

        /// <summary>Returns the checksum of a packet from the inputted array minus the two last checksum bytes</summary>
        /// <param name="data">The packet to calculate the checksum from</param>
        public static byte[] GetChecksum(byte[] data)
        {
            // Sum the total value of the packet to generate the checksum
            byte[] checksum = new byte[2];

            // checksum keeps a running 16-bit sum, with checksum[0] as the high byte and
            // checksum[1] as the low byte, both starting at zero.
            for (int i = 0; i < data.Length; i++)
            {
                // The test adds as int, so it sees a carry out of the low byte before the byte
                // addition below wraps it; the carry goes to the high byte, which in the default
                // unchecked context also wraps after 255, so the total is the sum modulo 65536.
                // For ACK's first four bytes, 0x04 + 0xD0 + 0x04 + 0x00 gives high 0x00 and low
                // 0xD8.
                if (checksum[1] + data[i] > 255) { checksum[0]++; }
                checksum[1] += data[i];
            }

            // XOR checksum with 0xFFFF
            byte[] bitmask = { 0xFF, 0xFF };
            byte[] adjustedChecksum = new byte[2];

            // XOR with 0xFF flips every bit of each byte, the one's complement; the 0x00D8 sum
            // becomes 0xFF 0x27.
            adjustedChecksum[0] = (byte)(checksum[0] ^ bitmask[0]);
            adjustedChecksum[1] = (byte)(checksum[1] ^ bitmask[1]);

            // Adding one to the one's complement completes the two's complement, 0x10000 minus the
            // sum. When the low byte is 0xFF the increment carries: the low byte becomes 0 and the
            // high byte goes up by one. So 0x00D8 yields 0xFF28, the last two bytes of ACK, while
            // an empty array or a sum of zero wraps the high byte from 0xFF to 0x00 and returns
            // {0x00, 0x00}.
            if (adjustedChecksum[1] == 0xFF)
            {
                adjustedChecksum[0]++;
                adjustedChecksum[1] = 0;
            }
            else
            {
                adjustedChecksum[1]++;
            }

            // Because the result is the negated sum, the frame's bytes plus this 16-bit value
            // always total zero modulo 65536: 0x00D8 + 0xFF28 = 0x10000.
            return adjustedChecksum;
        }

        /// <summary>Builds a length and checksum from the custom opcode in the packet tester</summary>
        /// <param name="length">The length of the packet</param>
        /// <param name="checksum">The checksum of the packet</param>
        /// <param name="opcode">The opcode of the packet</param>
        /// <param name="status">The status byte of the packet</param>
        /// <param name="payload">The payload data of the packet</param>
        public static void CalcCustomPacket(string opcode, string status, string payload, out string length, out string checksum)
        {
            // The fixed " 0x04 " is placed between opcode and status, so callers supply only
            // opcode, status and payload tokens; the length byte is not part of the text and is
            // computed below. An empty payload leaves a trailing space, which the strip step
            // removes.
            string fullString = opcode + " 0x04 " + status + " " + payload;
            string fullStrip = fullString.Replace(" ", "");

            // Four characters per "0xHH" token, plus one slot for the length byte itself. With
            // opcode "0xD0", status "0x00" and an empty payload, fullStrip is "0xD00x040x00", 12
            // characters, so packetSize is 4.
            int packetSize = fullStrip.Length / 4 + 1;
            byte[] packet = new byte[packetSize];
            // This conversion sits outside the try below, so more than 254 tokens throws
            // OverflowException to the caller instead of producing the placeholder outputs.
            packet[0] = Convert.ToByte(packetSize);

            // Formatted as two uppercase hex digits, so a size of 4 becomes "0x04".
            length = "0x" + packetSize.ToString("X2");

            // Bytes are stored from index 1, after the length byte, using the same 'x'-to-'x' walk
            // as the builders above.
            int j = 1;
            for (int i = 0; i < fullStrip.Length; i++)
            {
                i = fullStrip.IndexOf("x", i) + 1;
                if (i == 0) { break; } // Exit loop since no other "x" was found
                string Hexnum = fullStrip.Substring(i, 2);
                try
                {
                    // Only the parse and the store sit inside the try, so a non-hex digit, or a
                    // store past the end of packet, ends the method with placeholder outputs; a
                    // Substring failure on a trailing 'x' is outside the try and still throws.
                    packet[j] = Convert.ToByte(Hexnum, 16);
                }
                catch
                {
                    // Both out parameters must be assigned before returning, so this failure path
                    // fills them with fixed strings that cannot be mistaken for a hex result.
                    length = "00";
                    checksum = "---- ----";
                    return;
                }
                j++;
            }

            // The checksum covers the length byte too, matching what BuildSendParamPacket and
            // BuildGetParamPacket send.
            byte[] packetSum = GetChecksum(packet);
            fullString = BitConverter.ToString(packetSum);
            // BitConverter gives "FF-28"; swapping each hyphen for " 0x" and prefixing "0x" gives
            // "0xFF 0x28", the same checksum ACK carries for the example traced above.
            checksum = "0x" + fullString.Replace("-", " 0x");
        }

        /// <summary>Checks the checksum of a packet against a calculted checksum. Useful for testing</summary>
        /// <param name="packet">The inputted packet array to check the checksum data of</param>
        public static bool ValidateChecksum(byte[] packet)
        {
            bool valid = false;

            // Getting the packet minus the last two checksum bytes
            byte[] subsetPacket = new byte[packet.Length - 2];
            // The first Length - 2 bytes, length byte included, are the checksummed part; a packet
            // of fewer than two bytes makes the size above negative and the allocation throws
            // rather than returning false.
            Array.Copy(packet, subsetPacket, subsetPacket.Length);

            // Getting the packet's checksum values
            byte[] packetChecksum = new byte[2];
            // The last two bytes are taken as high byte then low byte, the order GetChecksum
            // returns.
            Array.Copy(packet, packet.Length - 2, packetChecksum, 0, 2);

            byte[] calculatedChecksum = GetChecksum(subsetPacket);

            // Both bytes must match; ACK passes, because GetChecksum over {0x04, 0xD0, 0x04, 0x00}
            // returns {0xFF, 0x28}.
            if (packetChecksum[0] == calculatedChecksum[0] && packetChecksum[1] == calculatedChecksum[1]) { valid = true; }
            else { valid = false; }

            return valid;
        }

        /// <summary>Returns the parameter given as a string</summary>
        /// <param name="param">The parameter to translate into the full string</param> 
        public static string GetParamText(string param)
        {
            string paramString = "";

            // Keys are exact, case-sensitive strings: "0x" prefix, uppercase hex, and a single
            // space between the tokens of a multi-byte id such as "0xF0 0x30". Any other spelling,
            // or an unlisted id, falls to the default and returns an empty string, never null.
            // Several names keep trailing spaces, and callers receive them as written.
            switch (param)
            {
                case "0x00":
                    paramString = "Code39";
                    break;
                case "0x01":
                    paramString = "UPC-A";
                    break;
                case "0x02":
                    paramString = "UPC-E";
                    break;
                case "0x03":
                    paramString = "EAN-13/JAN13";
                    break;
                case "0x04":
                    paramString = "EAN-8/JAN8";
                    break;
                case "0x05":
                    paramString = "Discrete2of5";
                    break;
                case "0x06":
                    paramString = "Interleaved2of5";
                    break;
                case "0x07":
                    paramString = "Codabar";
                    break;
                case "0x08":
                    paramString = "Code128";
                    break;
                case "0x09":
                    paramString = "Code93";
                    break;
                case "0x0A":
                    paramString = "Code11";
                    break;
                case "0x0B":
                    paramString = "MSI";
                    break;
                case "0x0C":
                    paramString = "UPC-E1";
                    break;
                case "0x0D":
                    paramString = "TriopticCode39";
                    break;
                case "0x0E":
                    paramString = "UCC/EAN-128";
                    break;
                case "0x0F":
                    paramString = "PDF";
                    break;
                case "0x10":
                    paramString = "UPC/EAN/JANSupplementals";
                    break;
                case "0x11":
                    paramString = "Code39FullASCIIConversion";
                    break;
                case "0x12":
                    paramString = "LengthforCode39Length1";
                    break;
                case "0x13":
                    paramString = "LengthforCode39Length2";
                    break;
                case "0x14":
                    paramString = "LengthforD2of5Length1";
                    break;
                case "0x15":
                    paramString = "LengthforD2of5Length2";
                    break;
                case "0x16":
                    paramString = "LengthforI2of5Length1";
                    break;
                case "0x17":
                    paramString = "LengthforI2of5Length2";
                    break;
                case "0x18":
                    paramString = "LengthforCodabarLength1";
                    break;
                case "0x19":
                    paramString = "LengthforCodabarLength2";
                    break;
                case "0x1A":
                    paramString = "LengthforCode93Length1";
                    break;
                case "0x1B":
                    paramString = "LengthforCode93Length2";
                    break;
                case "0x1C":
                    paramString = "LengthforCode11Length1";
                    break;
                case "0x1D":
                    paramString = "LengthforCode11Length2";
                    break;
                case "0x1E":
                    paramString = "LengthforMSILength1";
                    break;
                case "0x1F":
                    paramString = "LengthforMSILength2";
                    break;
                case "0x22":
                    paramString = "UPCAPreamble";
                    break;
                case "0x23":
                    paramString = "UPCEPreamble";
                    break;
                case "0x24":
                    paramString = "UPCE1Preamble";
                    break;
                case "0x25":
                    paramString = "ConvertUPCEtoA";
                    break;
                case "0x26":
                    paramString = "ConvertUPCE1toA";
                    break;
                case "0x27":
                    paramString = "EAN8/JAN8Extend";
                    break;
                case "0x28":
                    paramString = "TransmitUPC-ACheckDigit";
                    break;
                case "0x29":
                    paramString = "TransmitUPC-ECheckDigit";
                    break;
                case "0x2A":
                    paramString = "TransmitUPC-E1CheckDigit";
                    break;
                case "0x2B":
                    paramString = "TransmitCode39CheckDigit";
                    break;
                case "0x2C":
                    paramString = "TransmitI2of5CheckDigit";
                    break;
                case "0x2D":
                    paramString = "Transmit Code ID Character ";
                    break;
                case "0x2E":
                    paramString = "TransmitMSICheckDigit";
                    break;
                case "0x2F":
                    paramString = "TransmitCode11CheckDigit";
                    break;
                case "0x30":
                    paramString = "Code39CheckDigitVerification";
                    break;
                case "0x31":
                    paramString = "I2of5CheckDigitVerification";
                    break;
                case "0x32":
                    paramString = "MSICheckDigits";
                    break;
                case "0x33":
                    paramString = "MSICheckDigitAlgorithm";
                    break;
                case "0x34":
                    paramString = "Code11CheckDigitVerification";
                    break;
                case "0x36":
                    paramString = "CLSIEditing";
                    break;
                case "0x37":
                    paramString = "NOTISEditing";
                    break;
                case "0x38":
                    paramString = "Beep After Good Decode ";
                    break;
                case "0x3C":
                    paramString = "Code128Redundancy";
                    break;
                case "0x43":
                    paramString = "BidirectionalRedundancy";
                    break;
                case "0x4D":
                    paramString = "SecurityLevel";
                    break;
                case "0x4E":
                    paramString = "RedundancyLevel";
                    break;
                case "0x50":
                    paramString = "UPC/EAN/JANSupplementalRedundancy";
                    break;
                case "0x52":
                    paramString = "ConvertI2of5toEAN13";
                    break;
                case "0x53":
                    paramString = "BooklandEAN";
                    break;
                case "0x54":
                    paramString = "ISBT128";
                    break;
                case "0x55":
                    paramString = "UCCCouponExtendedCode";
                    break;
                case "0x56":
                    paramString = "ConvertCode39toCode32";
                    break;
                case "0x59":
                    paramString = "USPost1";
                    break;
                case "0x5A":
                    paramString = "USPost2";
                    break;
                case "0x5B":
                    paramString = "UKPost";
                    break;
                case "0x5C":
                    paramString = "CanadaPost";
                    break;
                case "0x5D":
                    paramString = "SignatureCapture";
                    break;
                case "0x5E":
                    paramString = "Transmit  No Read Message ";
                    break;
                case "0x5F":
                    paramString = "USPostParity";
                    break;
                case "0x60":
                    paramString = "UKPostParity";
                    break;
                case "0x62":
                    paramString = "Suffix 1 Value Byte1 ";
                    break;
                case "0x63":
                    paramString = "Prefix Value Byte 1 ";
                    break;
                case "0x64":
                    paramString = "Suffix 2 Value Byte1 ";
                    break;
                case "0x65":
                    paramString = "KeyCategory4";
                    break;
                case "0x66":
                    paramString = "KeyCategory5";
                    break;
                case "0x67":
                    paramString = "FN1 Substitution Values ";
                    break;
                case "0x68":
                    paramString = "Suffix 1 Value Byte2 ";
                    break;
                case "0x69":
                    paramString = "Prefix2 Value Byte 2 ";
                    break;
                case "0x6A":
                    paramString = "Suffix 2 Value Byte2 ";
                    break;
                case "0x6B":
                    paramString = "KeyValue4";
                    break;
                case "0x6C":
                    paramString = "KeyValue5";
                    break;
                case "0x6D":
                    paramString = "FN1 Substitution Values ";
                    break;
                case "0x6E":
                    paramString = "KeyDelay";
                    break;
                case "0x6F":
                    paramString = "PauseDuration";
                    break;
                case "0x71":
                    paramString = "BufferCode39";
                    break;
                case "0x7B":
                    paramString = "EAN128Emulation";
                    break;
                case "0x80":
                    paramString = "Power Mode ";
                    break;
                case "0x87":
                    paramString = "Synapse";
                    break;
                case "0x88":
                    paramString = "Decode Session Timeout ";
                    break;
                case "0x89":
                    paramString = "Timeout Between Decodes -  Same Symbol ";
                    break;
                case "0x8A":
                    paramString = "Trigger Modes ";
                    break;
                case "0x8C":
                    paramString = "BeeperVolume";
                    break;
                case "0x90":
                    paramString = "Timeout Between Decodes -  Different Symbols ";
                    break;
                case "0x91":
                    paramString = "Beeper Tone ";
                    break;
                case "0x92":
                    paramString = "Time Delay to Low Power Mode ";
                    break;
                case "0x97":
                    paramString = "Check Parity ";
                    break;
                case "0x9A":
                    paramString = "Host RTS Line State ";
                    break;
                case "0x9B":
                    paramString = "Host Serial Response Time-out ";
                    break;
                case "0x9C":
                    paramString = "Baud Rate ";
                    break;
                case "0x9D":
                    paramString = "Stop Bits ";
                    break;
                case "0x9E":
                    paramString = "Parity ";
                    break;
                case "0x9F":
                    paramString = "Software Handshaking ";
                    break;
                case "0xCF":
                    paramString = "Supp2";
                    break;
                case "0xD0":
                    paramString = "Supp5";
                    break;
                case "0xD1":
                    paramString = "Code128Length1";
                    break;
                case "0xD2":
                    paramString = "Code128Length2";
                    break;
                case "0xE3":
                    paramString = "MicroPDF";
                    break;
                case "0xE7":
                    paramString = "Code32Prefix";
                    break;
                case "0xEB":
                    paramString = "Scan Data Transmission Format ";
                    break;
                case "0xEC":
                    paramString = "Parameter Scanning ";
                    break;
                case "0xEE":
                    paramString = "Decode Data Packet Format ";
                    break;
                case "0xEF":
                    paramString = "Host Character Time-out ";
                    break;
                // Two-token ids here start with 0xF0, 0xF1, 0xF2 or 0xF4, the same kind of prefix
                // byte BuildGetParamPacket reads as a two-token id.
                case "0xF0 0x00":
                    paramString = "DecodeEvent";
                    break;
                case "0xF0 0x02":
                    paramString = "Boot Up Event ";
                    break;
                case "0xF0 0x03":
                    paramString = "Parameter Event ";
                    break;
                case "0xF0 0x22":
                    paramString = "JapanPost";
                    break;
                case "0xF0 0x23":
                    paramString = "AusPost";
                    break;
                case "0xF0 0x24":
                    paramString = "DataMatrix";
                    break;
                case "0xF0 0x26":
                    paramString = "Maxicode";
                    break;
                case "0xF0 0x29":
                    paramString = "Decoding Autoexposure ";
                    break;
                case "0xF0 0x2A":
                    paramString = "Decoding Illumination ";
                    break;
                case "0xF0 0x2B":
                    paramString = "JPEG Image Options ";
                    break;
                case "0xF0 0x2C":
                    paramString = "Snapshot Aiming Pattern ";
                    break;
                case "0xF0 0x2D":
                    paramString = "Image Cropping ";
                    break;
                case "0xF0 0x2E":
                    paramString = "Image Resolution ";
                    break;
                case "0xF0 0x2F":
                    paramString = "Bits per Pixel (BPP) ";
                    break;
                case "0xF0 0x30":
                    paramString = "Image File Format Selection ";
                    break;
                case "0xF0 0x31":
                    paramString = "JPEG Quality Value ";
                    break;
                case "0xF0 0x32":
                    paramString = "Decode Aiming Pattern ";
                    break;
                case "0xF0 0x39":
                    paramString = "Signature Capture Image File Format Selection ";
                    break;
                case "0xF0 0x3A":
                    paramString = "Signature Capture Bits per Pixel (BPP) ";
                    break;
                case "0xF0 0x3B":
                    paramString = "Crop to Pixel Addresses - Top ";
                    break;
                case "0xF0 0x3C":
                    paramString = "Crop to Pixel Addresses - Left ";
                    break;
                case "0xF0 0x3D":
                    paramString = "Crop to Pixel Addresses - Bottom ";
                    break;
                case "0xF0 0x3E":
                    paramString = "Crop to Pixel Addresses - Right ";
                    break;
                case "0xF0 0x43":
                    paramString = "Snapshot Mode Timeout ";
                    break;
                case "0xF0 0x44":
                    paramString = "Video View Finder ";
                    break;
                case "0xF0 0x48":
                    paramString = "Target Video Frame Size ";
                    break;
                case "0xF0 0x49":
                    paramString = "Video View Finder Image Size ";
                    break;
                case "0xF0 0x4E":
                    paramString = "Multipacket Option  ";
                    break;
                case "0xF0 0x4F":
                    paramString = "Interpacket Delay ";
                    break;
                case "0xF0 0x52":
                    paramString = "GS1DataBar14";
                    break;
                case "0xF0 0x53":
                    paramString = "GS1DataBarLimited";
                    break;
                case "0xF0 0x54":
                    paramString = "GS1DataBarExpanded";
                    break;
                case "0xF0 0x68":
                    paramString = "Image Capture Autoexposure ";
                    break;
                case "0xF0 0x69":
                    paramString = "Image Capture Illumination ";
                    break;
                case "0xF0 0x6E":
                    paramString = "Signature Capture Width ";
                    break;
                case "0xF0 0x6F":
                    paramString = "Signature Capture Height ";
                    break;
                case "0xF0 0x86":
                    paramString = "Image Brightness (Target White) ";
                    break;
                case "0xF0 0x88":
                    paramString = "ADFRules";
                    break;
                case "0xF0 0x8D":
                    paramString = "ConvertGS1DataBarToUPCEAN";
                    break;
                case "0xF0 0x92":
                    paramString = "Picklist Mode ";
                    break;
                case "0xF0 0x98":
                    paramString = "Chinese2of5";
                    break;
                case "0xF0 0x9B":
                    paramString = "Video Resolution ";
                    break;
                case "0xF0 0xA5":
                    paramString = "Signature Capture JPEG Quality ";
                    break;
                case "0xF0 0xAD":
                    paramString = "LED Illumination ";
                    break;
                case "0xF1 0x02":
                    paramString = "Fuzzy 1D Processing ";
                    break;
                case "0xF1 0x15":
                    paramString = "ModelNumber";
                    break;
                case "0xF1 0x16":
                    paramString = "SerialNumber";
                    break;
                case "0xF1 0x17":
                    paramString = "DateofManufacture";
                    break;
                case "0xF1 0x18":
                    paramString = "LastServiceDate";
                    break;
                case "0xF1 0x1D":
                    paramString = "BluetoothAddress";
                    break;
                case "0xF1 0x23":
                    paramString = "OCRTemplate1";
                    break;
                case "0xF1 0x25":
                    paramString = "BluetoothAuthentication";
                    break;
                case "0xF1 0x26":
                    paramString = "BluetoothEncryption";
                    break;
                case "0xF1 0x28":
                    paramString = "BluetoothPincode";
                    break;
                case "0xF1 0x2A":
                    paramString = "OCRSecurityLevel";
                    break;
                case "0xF1 0x2E":
                    paramString = "BluetoothReconnectAttempts";
                    break;
                case "0xF1 0x2F":
                    paramString = "BluetoothBeepOnReconnectAttempt";
                    break;
                case "0xF1 0x31":
                    paramString = "JPEG Size Value  ";
                    break;
                case "0xF1 0x34":
                    paramString = "Image Enhancement ";
                    break;
                // This key has three tokens, so only the exact string "0xF4 0xF1 0x37" matches;
                // "0xF1 0x37" alone falls to the default.
                case "0xF4 0xF1 0x37":
                    paramString = "Exposure Time ";
                    break;
                case "0xF1 0x38":
                    paramString = "Fixed Gain ";
                    break;
                case "0xF1 0x52":
                    paramString = "IDC Operating Mode ";
                    break;
                case "0xF1 0x53":
                    paramString = "IDC Aspect ";
                    break;
                case "0xF1 0x54":
                    paramString = "IDC X Coordinate ";
                    break;
                case "0xF1 0x55":
                    paramString = "IDC Y Coordinate ";
                    break;
                case "0xF1 0x56":
                    paramString = "IDC Width ";
                    break;
                case "0xF1 0x57":
                    paramString = "IDC Height ";
                    break;
                case "0xF1 0x59":
                    paramString = "IDC File Format Selector ";
                    break;
                case "0xF1 0x5A":
                    paramString = "IDC Bits Per Pixel ";
                    break;
                case "0xF1 0x5B":
                    paramString = "IDC JPEG Quality ";
                    break;
                case "0xF1 0x5C":
                    paramString = "BluetoothHIDAutoReconnect";
                    break;
                case "0xF1 0x5F":
                    paramString = "BluetoothFriendlyName";
                    break;
                case "0xF1 0x60":
                    paramString = "BluetoothPincodeType";
                    break;
                case "0xF1 0x61":
                    paramString = "Presentation Mode Field of View ";
                    break;
                case "0xF1 0x62":
                    paramString = "BluetoothInquiryMode";
                    break;
                case "0xF1 0x66":
                    paramString = "DateofFirstProgramming";
                    break;
                case "0xF1 0x68":
                    paramString = "ConfigurationFilename";
                    break;
                case "0xF1 0x70":
                    paramString = "Mirrored Image ";
                    break;
                case "0xF1 0x71":
                    paramString = "User Parameter Pass Through ";
                    break;
                case "0xF1 0x74":
                    paramString = "Beeper Duration ";
                    break;
                case "0xF1 0x85":
                    paramString = "DLParseMode";
                    break;
                case "0xF1 0x86":
                    paramString = "DLParseBuffer";
                    break;
                case "0xF1 0x87":
                    paramString = "SnapshotByMotion";
                    break;
                case "0xF1 0x88":
                    paramString = "ContinuousSnapshot";
                    break;
                case "0xF1 0x89":
                    paramString = "Continuous Bar Code Read ";
                    break;
                case "0xF1 0x8B":
                    paramString = "IDC Zoom Limit ";
                    break;
                case "0xF1 0x8C":
                    paramString = "IDC Maximum Rotation ";
                    break;
                case "0xF1 0x8E":
                    paramString = "IDC Captured Image Brighten ";
                    break;
                case "0xF1 0x8F":
                    paramString = "IDC Symbology ";
                    break;
                case "0xF1 0x90":
                    paramString = "IDC Minimum Text Length ";
                    break;
                case "0xF1 0x91":
                    paramString = "IDC Maximum Text Length ";
                    break;
                case "0xF1 0x92":
                    paramString = "IDC Captured Image Sharpen ";
                    break;
                case "0xF1 0x98":
                    paramString = "Image Edge Sharpening ";
                    break;
                case "0xF1 0x99":
                    paramString = "Image Rotation ";
                    break;
                case "0xF1 0x9A":
                    paramString = "Image Contrast Enhancement ";
                    break;
                case "0xF1 0x9B":
                    paramString = "VideoSubsample";
                    break;
                case "0xF1 0x9C":
                    paramString = "Aim Brightness";
                    break;
                case "0xF1 0x9D":
                    paramString = "Illumination Brightness ";
                    break;
                case "0xF1 0xA2":
                    paramString = "Frame Rate ";
                    break;
                case "0xF1 0xA8":
                    paramString = "OCRAEnable";
                    break;
                case "0xF1 0xA9":
                    paramString = "OCRBEnable";
                    break;
                case "0xF1 0xAA":
                    paramString = "MICRE13BEnable";
                    break;
                case "0xF1 0xAB":
                    paramString = "USCurrencyEnable";
                    break;
                case "0xF1 0xAC":
                    paramString = "OCRAVariant";
                    break;
                case "0xF1 0xAD":
                    paramString = "OCRBVariant";
                    break;
                case "0xF1 0xAE":
                    paramString = "OCRSubset";
                    break;
                case "0xF1 0xAF":
                    paramString = "OCROrientation";
                    break;
                case "0xF1 0xB0":
                    paramString = "OCRCheckDigitMod";
                    break;
                case "0xF1 0xB1":
                    paramString = "OCRMinChar";
                    break;
                case "0xF1 0xB2":
                    paramString = "OCRMaxChar";
                    break;
                case "0xF1 0xB3":
                    paramString = "OCRLines";
                    break;
                case "0xF1 0xB4":
                    paramString = "Validate Concatenated Parameter Bar Codes ";
                    break;
                case "0xF1 0xB5":
                    paramString = "Image File Meta Data ";
                    break;
                case "0xF1 0xB6":
                    paramString = "OCRCheckDigitValid";
                    break;
                case "0xF1 0xB7":
                    paramString = "OCRQuietZone";
                    break;
                case "0xF1 0xB8":
                    paramString = "OCRBWLevel";
                    break;
                case "0xF1 0xB9":
                    paramString = "OCRDespeckle";
                    break;
                case "0xF1 0xBA":
                    paramString = "OCRThicken";
                    break;
                case "0xF1 0xBB":
                    paramString = "OCRLowPassFilter";
                    break;
                case "0xF1 0xBC":
                    paramString = "OCRCheckDigitMulti";
                    break;
                case "0xF1 0xBD":
                    paramString = "OCRBrightIllum";
                    break;
                case "0xF1 0xBE":
                    paramString = "OCRFinderEnable";
                    break;
                case "0xF1 0xC3":
                    paramString = "OCRFinderExternal";
                    break;
                case "0xF1 0xCC":
                    paramString = "Mobile Phone/Display Mode ";
                    break;
                case "0xF1 0xCF":
                    paramString = "PDF Prioritization ";
                    break;
                case "0xF1 0xD0":
                    paramString = "PDF Prioritization Timeout ";
                    break;
                case "0xF1 0xD1":
                    paramString = "Suppress Power-up Beeps ";
                    break;
                case "0xF1 0xD3":
                    paramString = "Unique Bar Code Reporting ";
                    break;
                case "0xF1 0xD7":
                    paramString = "IDC Find Box Outline ";
                    break;
                case "0xF1 0xE8":
                    paramString = "Decode LED Behavior ";
                    break;
                case "0xF2 0x22":
                    paramString = "Lock Parameter Scanning ";
                    break;
                case "0xF2 0x23":
                    paramString = "Unlock Parameter Scanning ";
                    break;
                case "0xF2 0x2A":
                    paramString = "Low Light Motion Detection Assist ";
                    break;
                case "0xF2 0x3D":
                    paramString = "IDC Border Type ";
                    break;
                case "0xF2 0x3E":
                    paramString = "IDC Delay Time ";
                    break;
                case "0xF2 0x5B":
                    paramString = "Visual Decode Indicator - Blinks ";
                    break;
                case "0xF2 0x5C":
                    paramString = "Visual Decode Indicator - Blink Duration ";
                    break;
                // BuildGetParamPacket removes "0xF4" from its input, so text carrying this id
                // reaches its frame as the single byte 0xD0.
                case "0xF4 0xD0":
                    paramString = "Analog Gain ";
                    break;
                case "0xF4 0xD1":
                    paramString = "Digital Gain (SE4750 Only) ";
                    break;
                default:
                    paramString = "";
                    break;
            }

            return paramString;
        }

        /*************************** TEST PACKETS **************************/

        public static byte[] ACK = { 0x04, 0xD0, 0x04, 0x00, 0xFF, 0x28 };
        /// <summary>
        /// ACK and NAK follow the frame layout above: the first byte equals the array length minus
        /// 2, and the last two bytes are what GetChecksum gives for the bytes before them, so
        /// ValidateChecksum returns true for both. NAK's first four bytes sum to 0x00D9, hence 0xFF
        /// 0x27.
        /// </summary>
        public static byte[] NAK = { 0x04, 0xD1, 0x04, 0x00, 0xFF, 0x27 };

        // SSI Packets for Host Mode Interface Commands
        public static byte[] START_SESSION = { 0x04, 0xE4, 0x04, 0x00, 0xFF, 0x14 };
        /// <summary>
        /// START_SESSION and STOP_SESSION differ only in the opcode, 0xE4 and 0xE5, so their
        /// checksums move the other way by one: 0xFF14 and 0xFF13.
        /// </summary>
        public static byte[] STOP_SESSION = { 0x04, 0xE5, 0x04, 0x00, 0xFF, 0x13 };
        /// <summary>
        /// FLASH_MODE carries two payload bytes after the status byte, so its length byte is 0x06;
        /// its first six bytes sum to 0x0182, giving the checksum 0xFE7E.
        /// </summary>
        public static byte[] FLASH_MODE = { 0x06, 0xEE, 0x04, 0x00, 0x46, 0x44, 0xFE, 0x7E };
        public static byte[] RESET_DEFAULTS = { 0x04, 0xC8, 0x04, 0x00, 0xFF, 0x30 };
        /// <summary>
        /// RESET_DEFAULTS, SCAN_ENABLE and SCAN_DISABLE carry no payload: four bytes, then 0x10000
        /// minus their sum. For SCAN_ENABLE, 0x04 + 0xE9 + 0x04 = 0x00F1 gives 0xFF0F;
        /// RESET_DEFAULTS sums to 0x00D0, giving 0xFF30.
        /// </summary>
        public static byte[] SCAN_ENABLE = { 0x04, 0xE9, 0x04, 0x00, 0xFF, 0x0F };
        public static byte[] SCAN_DISABLE = { 0x04, 0xEA, 0x04, 0x00, 0xFF, 0x0E };
        /// <summary>
        /// BEEP carries one payload byte, 0x01, so its length byte is 0x05; the five bytes before
        /// the checksum sum to 0x00F0, giving 0xFF 0x10.
        /// </summary>
        public static byte[] BEEP = { 0x05, 0xE6, 0x04, 0x00, 0x01, 0xFF, 0x10 };
        /// <summary>
        /// WAKE is a single zero byte with no length byte or checksum, so ValidateChecksum on it
        /// throws instead of returning false.
        /// </summary>
        public static byte[] WAKE = { 0 };

        // SSI Packets for image capture
        public static byte[] IMAGE_FORMAT_BMP = { 0x08, 0xC6, 0x04, 0x00, 0xFF, 0xF0, 0x30, 0x03, 0xFD, 0x0C };
        /// <summary>
        /// The three image-format frames differ only in the value byte after 0xF0 0x30, 0x03, 0x01
        /// and 0x04, and the checksum moves the opposite way by the same amount: 0xFD0C, 0xFD0E,
        /// 0xFD0B. Each equals what BuildSendParamPacket returns for that token text with status 0.
        /// </summary>
        public static byte[] IMAGE_FORMAT_JPEG = { 0x08, 0xC6, 0x04, 0x00, 0xFF, 0xF0, 0x30, 0x01, 0xFD, 0x0E };
        public static byte[] IMAGE_FORMAT_TIFF = { 0x08, 0xC6, 0x04, 0x00, 0xFF, 0xF0, 0x30, 0x04, 0xFD, 0x0B };

        // SSI Packets for Data Transfer
        public static byte[] REQUEST_REVISION = { 0x04, 0xA3, 0x04, 0x00, 0xFF, 0x55 };
    }
}
