using System.Net;
using System.Text;
using Xunit;

namespace Telviro.Tests
{
    public class PrinterLanScanTests
    {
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
            byte[] answer = Encoding.ASCII.GetBytes("who_are_you\n");
            PrinterLanScan.PrinterInfo info = new PrinterLanScan.PrinterInfo(answer, new IPEndPoint(IPAddress.Loopback, 6000));
            Assert.Null(info.IP);
        }
    }
}
