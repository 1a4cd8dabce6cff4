using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Phone.Host;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FinancialCalculators.Tests
{
    /// <summary>Starts the app through the phone host, with its own settings folder, as a user would.</summary>
    public class Phone
    {
        readonly StringWriter output = new StringWriter();
        public PhoneHost Host { get; private set; }
        public string Settings { get; private set; }

        /// <summary>One quote server stand-in for the test run; http_proxy points every download at it.</summary>
        public static readonly QuoteServer.Server Quotes = new QuoteServer.Server();
        public static readonly Lazy<int> QuoteServerPort = new Lazy<int>(() =>
        {
            int port = Quotes.Start(0);
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            return port;
        });

        public static Phone Start(string settings = null)
        {
            Assert.True(QuoteServerPort.Value > 0);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var phone = new Phone { Settings = settings ?? Directory.CreateTempSubdirectory("phone").FullName };
            Environment.SetEnvironmentVariable("PHONE_SETTINGS_DIR", phone.Settings);
            phone.Host = new PhoneHost(phone.output);
            phone.Host.Start();
            return phone;
        }

        /// <summary>Runs the lines and returns what the app printed meanwhile.</summary>
        public string Do(params string[] lines)
        {
            int from = output.GetStringBuilder().Length;
            Host.Do(lines);
            return output.ToString().Substring(from);
        }

        public string Show() { return Host.Show(); }

        /// <summary>The list rows of a shown page ("#N ..." lines).</summary>
        public static string[] Rows(string screen) { return screen.Split('\n').Where(l => l.TrimStart().StartsWith("#")).ToArray(); }

        /// <summary>Opens the calculator at this row of the start page.</summary>
        public string Open(string calculator) { Do("tap MainListBox#" + Array.IndexOf(MainViewModel.defaultAppList, calculator)); return Show(); }
    }
}
