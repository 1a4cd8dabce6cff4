// The phone host program's start: runs the app and reads the host's commands from standard input.
using System;

namespace Phone.Host
{
    static class Program
    {
        static void Main()
        {
            var host = new PhoneHost(Console.Out);
            host.Start();
            host.Run(Console.In);
        }
    }
}
