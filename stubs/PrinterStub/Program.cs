// A stand-in for a fiscal printer on the LAN, not a printer: it answers the scan's "who_are_you\n"
// on UDP port 6000 with the identity given as arguments, and ignores anything else. stubs/lan.sh runs it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Telviro.Stubs
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 7)
            {
                Console.Error.WriteLine("usage: PrinterStub model fw country number uniqNumber nip localnumber");
                return 2;
            }
            string answer = string.Format("model=\"{0}\" fw=\"{1}\" country=\"{2}\" number=\"{3}\" uniqNumber=\"{4}\" Nip=\"{5}\" localnumber=\"{6}\"", args);
            byte[] answerBytes = Encoding.ASCII.GetBytes(answer);

            using (UdpClient udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 6000)))
            {
                while (true)
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = udpClient.Receive(ref sender);
                    if (Encoding.ASCII.GetString(query) == "who_are_you\n")
                        udpClient.Send(answerBytes, answerBytes.Length, sender);
                }
            }
        }
    }
}
