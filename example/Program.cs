// One short example of the library; run it inside the stand-in LAN (see README).
using System;
using System.Collections.Generic;

namespace Telviro.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // Exactly three arguments are needed: the probe address for the scan, then the name
            // and value used to build the configuration commands; any other count prints usage and
            // returns 2.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example PROBE_ADDRESS NAME VALUE");
                return 2;
            }
            // One builder is reused, and each call replaces Command with a fresh frame, so each
            // frame is printed before the next call.
            CommandBuilder builder = new CommandBuilder();
            builder.ConfigSet(args[1], args[2]);
            Console.WriteLine("set:  " + BitConverter.ToString(builder.Command));
            builder.ConfigRead(args[1]);
            Console.WriteLine("read: " + BitConverter.ToString(builder.Command));
            builder.ConfigSave();
            Console.WriteLine("save: " + BitConverter.ToString(builder.Command));

            LicenseHandler license = new LicenseHandler();
            bool read;
            // ReadLicense can throw FormatException on file content it cannot parse; that case is
            // reported as not read instead of ending the program.
            try
            {
                read = license.ReadLicense();
            }
            catch (FormatException)
            {
                read = false;
            }
            Console.WriteLine("licence read: " + read + ", valid: " + license.IsValid());

            PrinterLanScan scan = new PrinterLanScan();
            // The probe address must be set before GetPrinters; an empty result is reported on its
            // own line.
            scan.SetProbeAddress(args[0]);
            List<PrinterLanScan.PrinterInfo> printers = scan.GetPrinters();
            if (printers.Count == 0)
                Console.WriteLine("no printer found");
            foreach (PrinterLanScan.PrinterInfo p in printers)
                Console.WriteLine("printer {0}: model {1}, fw {2}, serial {3}, unique no {4}, NIP {5}, terminal {6}",
                    p.IP, p.Model, p.FwVersion, p.Serial, p.UniqNo, p.NIP, p.TerminalNo);
            return 0;
        }
    }
}
