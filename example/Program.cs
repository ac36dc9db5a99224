// The example plays the host of PelneLor.Core (the part a WPF or mobile app would play): it gives the core a
// hardware layer with one adapter, behind which an nLink-Analog stand-in answers, and a popup service on the
// console, starts the ViewModel and prints the transmitter once it is online.
using System;
using System.Text;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var host = new ExampleHost(("USB-0001", new NLinkAnalogStandIn()));
            host.Start();
            if (!host.WaitOnline())
            {
                Console.WriteLine("No transmitter came online.");
                return 1;
            }
            host.PrintDevice();
            // Once online, the commands named in args run here (none yet).
            return 0;
        }
    }
}
