/*
 * Finds printers on the local network by broadcasting a text probe over UDP and collecting the
 * replies. GetPrinters binds to the configured port and sends the probe to both the limited
 * broadcast address and the subnet broadcast worked out from GetLocalIP and GetSubnetmask. It then
 * waits and reads whatever has arrived, parsing each reply into a PrinterInfo. Replies that fail
 * to parse or repeat a unique number are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Telviro
{
    public class PrinterLanScan
    {
        public class PrinterInfo
        {
            public PrinterInfo()
            {
            }

            public PrinterInfo(byte[] response, IPEndPoint RemoteIP)
            {
                Parse(response, RemoteIP);
            }

            public string IP { get; set; }
            public string Model { get; set; }
            public string FwVersion { get; set; }
            public string Country { get; set; }
            public string Serial { get; set; }
            public string UniqNo { get; set; }
            public string NIP { get; set; }
            public string TerminalNo { get; set; }

            public void Parse(string response, IPEndPoint RemoteIP)
            {
                //"model"pilot fw="1.146H"country="16"number="ABC0123456">uniqNumber="0123456789"Nip="1234567890">serNumber=00000123"localnumber="1">
                string[] printerInfoSplit = response.Trim().Split('"');
                // Splitting on double quotes puts the values at odd positions 1 to 13. With fewer
                // than 14 pieces nothing is set and IP stays null, which GetPrinters uses to
                // reject the reply.
                if (printerInfoSplit.Length > 13)
                {
                    IP = RemoteIP.Address.ToString();
                    Model = printerInfoSplit[1];
                    FwVersion = printerInfoSplit[3];
                    Country = printerInfoSplit[5];
                    Serial = printerInfoSplit[7];
                    UniqNo = printerInfoSplit[9];
                    NIP = printerInfoSplit[11];
                    TerminalNo = printerInfoSplit[13];
                }
            }

            public void Parse(byte[] response, IPEndPoint RemoteIP)
            {
                Parse(Encoding.ASCII.GetString(response), RemoteIP);
            }
        }

        private int udpPort = 6000;
        private int detectResponseWait = 200;
        private string probeAddress = "8.8.8.8";

        public PrinterLanScan()
        {
        }

        public PrinterLanScan(int Port)
        {
            udpPort = Port;
        }

        /// <summary>
        /// The text is parsed by a temporary Protocol's EthernetConfig, and the port that ends up
        /// there is copied.
        /// </summary>
        public PrinterLanScan(string Port)
        {
            Protocol fp210Temp = new Protocol();
            fp210Temp.EthernetConfig.SetUdpPort(Port);
            udpPort = fp210Temp.EthernetConfig.UdpPort;
        }

        public PrinterLanScan(Protocol fp210)
        {
            udpPort = fp210.EthernetConfig.UdpPort;
        }

        public void SetUdpPort(int Port)
        {
            udpPort = Port;
        }

        public void SetUdpPort(string Port)
        {
            Protocol fp210Temp = new Protocol();
            fp210Temp.EthernetConfig.SetUdpPort(Port);
            udpPort = fp210Temp.EthernetConfig.UdpPort;
        }
        public void SetUdpPort(Protocol fp210)
        {
            udpPort = fp210.EthernetConfig.UdpPort;
        }

        public void SetProbeAddress(string Address)
        {
            probeAddress = Address;
        }

        public int GetUdpPort()
        {
            return udpPort;
        }

        public IPAddress GetLocalIP()
        {
            IPAddress LocalIP = IPAddress.None;
            // Connecting a UDP socket sends nothing; it only makes the system choose a route, so
            // LocalEndPoint shows the outgoing interface's address. With no route to probeAddress,
            // this throws.
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Unspecified))
            {
                s.Connect(probeAddress, 65530);
                IPEndPoint endPoint = s.LocalEndPoint as IPEndPoint;
                LocalIP = endPoint.Address;
            }

            return LocalIP;
        }
        private IPAddress GetSubnetmask(IPAddress localIP)
        {
            // Returns the IPv4 mask of the first interface not marked Down that owns localIP, and
            // falls back to a /24 mask when none matches.
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.OperationalStatus != OperationalStatus.Down)
                {
                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                    UnicastIPAddressInformationCollection UnicastIPInfoCol = adapterProperties.UnicastAddresses;

                    foreach (UnicastIPAddressInformation UniIpInfo in UnicastIPInfoCol)
                    {
                        if (UniIpInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            if (UniIpInfo.Address.Equals(localIP))
                            {
                                return UniIpInfo.IPv4Mask;
                            }
                        }
                    }
                }
            }
            return IPAddress.Parse("255.255.255.0");
        }

        public IPAddress GetLocalBroadcast()
        {
            IPAddress LocalIP = GetLocalIP();
            IPAddress Subnetmask = GetSubnetmask(LocalIP);
            uint iIPv4Addr = BitConverter.ToUInt32(LocalIP.GetAddressBytes(), 0);
            uint iMaskSubnet = BitConverter.ToUInt32(Subnetmask.GetAddressBytes(), 0);
            uint dwBroadCastAddr = iIPv4Addr | ~iMaskSubnet;

            return new IPAddress(BitConverter.GetBytes(dwBroadCastAddr));
        }

        public List<PrinterInfo> GetPrinters()
        {
            List<PrinterInfo> printers = new List<PrinterInfo>();

            using UdpClient udpClient = new UdpClient();
            udpClient.EnableBroadcast = true;
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // ReuseAddress lets the bind succeed while another socket holds this port. The probe
            // also leaves from udpPort, so replies sent back to the sender's port land here.
            udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, udpPort));

            byte[] cmdSendByte = Encoding.ASCII.GetBytes("who_are_you\n");
            udpClient.Send(cmdSendByte, cmdSendByte.Length, new IPEndPoint(IPAddress.Broadcast, udpPort));
            udpClient.Send(cmdSendByte, cmdSendByte.Length, new IPEndPoint(GetLocalBroadcast(), udpPort));
            // Reading starts only after this fixed wait of detectResponseWait milliseconds.
            Thread.Sleep(detectResponseWait);

            IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
            // Any socket error silently ends reading, and the printers found so far are still
            // returned.
            try
            {
                Byte[] cmdReceiveByte;
                while (udpClient.Available > 0)
                {
                    cmdReceiveByte = udpClient.Receive(ref RemoteIpEndPoint);
                    PrinterInfo printer = new PrinterInfo(cmdReceiveByte, RemoteIpEndPoint);
                    // Duplicates are judged by UniqNo, so a printer answering both broadcasts is
                    // listed once. An unparsed reply, such as the probe text itself if it loops
                    // back, has a null IP and is skipped.
                    if (printer.IP != null && !printers.Exists(p => p.UniqNo == printer.UniqNo))
                    {
                        printers.Add(printer);
                    }

                    // Once the queue is empty, one more wait gives late replies a chance; the loop
                    // continues only if something arrived meanwhile.
                    if (udpClient.Available == 0)
                    {
                        Thread.Sleep(detectResponseWait);
                    }
                }
            }
            catch
            {

            }
            udpClient.Close();

            return printers;
        }
    }
}
