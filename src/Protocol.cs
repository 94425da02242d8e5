/*
 * Holds the framing bytes of the printer protocol, the UDP port used over Ethernet, and a helper
 * that turns a command string into bytes. ParseCommand reads the string either as hex digits or as
 * ASCII text, so "1B80" gives the two bytes 1B 80 as hex but four bytes as text.
 */
using System;
using System.Text;

namespace Telviro
{
    public class Protocol
    {
        public class EthernetSettings
        {
            public int UdpPort { get; private set; } = 6000;

            public void SetUdpPort(string Port)
            {
                int port;
                // Text that is not a number, or a number outside 1..65535, leaves the port
                // unchanged, so it stays 6000 unless a valid value was given; "70000" is ignored.
                if (int.TryParse(Port, out port) && port >= 1 && port <= 65535)
                    UdpPort = port;
            }
        }

        public readonly byte ESC = 0x1B;
        public readonly byte MFB = 0x80;  // opens a command
        public readonly byte MFB1 = 0x81; // opens the first parameter block
        public readonly byte MFB2 = 0x82; // opens the second parameter block
        public readonly byte MFE = 0x83;  // ends a command
        public readonly byte TAB = 0x09;
        public readonly byte SP = 0x20;
        public readonly byte NUL = 0x00;
        public readonly byte LF = 0x0A;
        public readonly byte CR = 0x0D;
        public readonly byte DLE = 0x10;

        public EthernetSettings EthernetConfig = new EthernetSettings();

        public byte[] ParseCommand(string command, bool isHex)
        {
            if (isHex)
                return Convert.FromHexString(command);
            return Encoding.ASCII.GetBytes(command);
        }
    }
}
