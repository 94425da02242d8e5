/*
 * Tests PrinterLanScan: discovery by UDP broadcast against two answering devices, reading the port
 * from text, and rejecting a malformed answer. The discovery test first checks the local and
 * broadcast addresses derived from the probe address, then sorts the found printers by IP so that
 * the order of answers does not matter.
 */
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Telviro.Tests
{
    public class PrinterLanScanTests
    {
        // Runs only inside the stand-in LAN of stubs/lan.sh, with its two stand-in printers.
        [Fact]
        public void GetPrintersFindsEachPrinterOnce()
        {
            PrinterLanScan scan = new PrinterLanScan(new Protocol());
            scan.SetProbeAddress("10.66.0.1");
            // outside the stand-in LAN this fails before anything is broadcast
            Assert.Equal(IPAddress.Parse("10.66.0.1"), scan.GetLocalIP());
            // The expected broadcast differs from the local address only in its last octet, which
            // is 255.
            Assert.Equal(IPAddress.Parse("10.66.0.255"), scan.GetLocalBroadcast());

            string[] printers = scan.GetPrinters().OrderBy(p => p.IP)
                .Select(p => string.Join(" ", p.IP, p.Model, p.FwVersion, p.Country, p.Serial, p.UniqNo, p.NIP, p.TerminalNo))
                .ToArray();
            Assert.Equal(new[]
            {
                "10.66.0.11 FP210 1.146H 16 ABC0000011 0000000011 1234567890 1",
                "10.66.0.12 FP210E 2.010A 17 ABC0000012 0000000012 9876543210 2"
            }, printers);
        }

        /// <summary>
        /// The expected values show that only a number in 1..65535 is taken; text, empty input or
        /// an out-of-range number leaves the default 6000.
        /// </summary>
        [Theory]
        [InlineData("6001", 6001)]
        [InlineData("abc", 6000)]
        [InlineData("", 6000)]
        [InlineData("70000", 6000)]
        public void PortFromText(string port, int expected)
        {
            Assert.Equal(expected, new PrinterLanScan(port).GetUdpPort());
        }

        [Fact]
        public void AnAnswerWithTooFewFieldsIsNoPrinter()
        {
            // An answer without the key=value fields leaves IP null, which marks the result as no
            // printer.
            byte[] answer = Encoding.ASCII.GetBytes("who_are_you\n");
            PrinterLanScan.PrinterInfo info = new PrinterLanScan.PrinterInfo(answer, new IPEndPoint(IPAddress.Loopback, 6000));
            Assert.Null(info.IP);
        }
    }
}
