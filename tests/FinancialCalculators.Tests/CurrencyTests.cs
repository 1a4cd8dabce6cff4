/*
 * Drives the currency converter through the phone host and checks what it shows and saves, with
 * every download sent through http_proxy to the quote server that Phone starts. Each test resets
 * the writable public static fields of the converter's namespace to a snapshot before starting a
 * phone, so currencies picked in an earlier test do not carry over. Screens are read as printed
 * text and list rows through Phone.Rows. The chart is read from the live page's Image, and saved
 * choices straight from IsolatedStorageSettings. Two tests stop the quote server and restart it in
 * finally on the same port, because http_proxy keeps naming that port.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FinancialCalculators.Currencies;
using Xunit;

namespace FinancialCalculators.Tests
{
    /// <summary>The currency converter against the quote server stand-in, reached through http_proxy.</summary>
    public class CurrencyTests
    {
        /// <summary>
        /// A phone starts the app afresh; in one test process the converter's static fields keep what
        /// an earlier test chose, so each test puts back their first values.
        /// </summary>
        static readonly FieldInfo[] Statics = typeof(CurrencyMainPage).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(CurrencyMainPage).Namespace)
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)).Where(f => !f.IsInitOnly).ToArray();
        /// <summary>
        /// Read once, when the class is first initialised, and in the same order as Statics, so
        /// FirstValues[i] is the value Statics[i] held then; readonly fields are filtered out above
        /// and never reset.
        /// </summary>
        static readonly object[] FirstValues = Statics.Select(f => f.GetValue(null)).ToArray();

        static Phone Converter()
        {
            // Runs before Phone.Start so the app starts from the snapshot rather than from the
            // last test's choices.
            for (int i = 0; i < Statics.Length; i++) Statics[i].SetValue(null, FirstValues[i]);
            var phone = Phone.Start();
            phone.Open("Currency Converter");
            phone.Do("wait");
            return phone;
        }

        /// <summary>
        /// The app writes to this same settings store in the test process, so tests can check what
        /// a pick or an edit persisted.
        /// </summary>
        static object Setting(string key) { return IsolatedStorageSettings.ApplicationSettings[key]; }

        /// <summary>The chart picture on the current page (null when none arrived).</summary>
        static BitmapImage Chart()
        {
            // RootFrame.Content is the page shown now; the cast with as gives null when the Chart
            // image has no BitmapImage source.
            var page = (FrameworkElement)((App)Application.Current).RootFrame.Content;
            return ((Image)page.FindName("Chart")).Source as BitmapImage;
        }

        [Fact]
        public void LatestPivotListsTheSavedPairsWithPriceColouredChangeAndTime()
        {
            var phone = Converter();
            string screen = phone.Show();
            // The app opens on pivot item 0, the latest quotes, with the converter as item 1.
            Assert.Contains("Pivot currencyPivot: selected 0, items: latest | converter", screen);
            string[] rows = Phone.Rows(screen);
            // Word 1 of each trimmed row, after the #N index, is the pair; the nine pairs come in
            // their saved order.
            Assert.Equal(new[] { "EUR/USD", "USD/JPY", "GBP/USD", "CAD/USD", "USD/HKD", "USD/CNY", "AUD/USD", "USD/CHF", "USD/MXN" },
                rows.Select(r => r.Trim().Split(' ')[1]).ToArray());
            // A rise of 0.00305323 to 1.08518719 is about 0.28% and colours both cells LimeGreen;
            // the time only has to fit the month, day, clock and GMT pattern.
            Assert.Matches(@"#0 EUR/USD \| \w{3} \d+, \d+:\d\d[AP]M GMT \| 1\.08518719 \| \+0\.00305323 \{LimeGreen\} \| 0\.28% \{LimeGreen\}$", rows[0]);
            Assert.EndsWith("| 0.73670252 | -0.00119595 {Red} | -0.16% {Red}", rows[3]);
            Assert.DoesNotContain("[menu]", screen);
        }

        [Fact]
        public void ConverterConvertsBothWaysShowsTheChartAndFromToPickAndSaveCurrencies()
        {
            var phone = Converter();
            phone.Do("select currencyPivot 1", "wait");
            string screen = phone.Show();
            // 0.9215 is 1 / 1.08518719, the EUR/USD price on the latest pivot, to four places.
            Assert.Contains("Result: 1 USD = 0.9215 EUR", screen);
            Assert.Contains("ReverseResult: 1 EUR = 1.0852 USD", screen);
            Assert.Equal(300, Chart().PixelWidth);
            Assert.Equal(180, Chart().PixelHeight);
            // Typing 1000 and erasing one character leaves 100, so the results are 100 × 0.9215 =
            // 92.1500 and 100 × 1.08518719 ≈ 108.5187.
            phone.Do("clear AmountInput", "type AmountInput 1000", "erase AmountInput");
            Assert.Contains("Result: 100 USD = 92.1500 EUR", phone.Show());
            Assert.Contains("ReverseResult: 100 EUR = 108.5187 USD", phone.Show());

            phone.Do("tap FromButton");
            Assert.StartsWith("/Currencies/CurrencyList.xaml\n", phone.Show());
            // List row 41 becomes the From currency and row 61 the To one, as the captions below
            // show; the converter pivot is selected again after the list pages.
            phone.Do("tap CurrencyListBox#41", "wait", "tap ToButton", "tap CurrencyListBox#61", "wait", "select currencyPivot 1");
            screen = phone.Show();
            Assert.StartsWith("/Currencies/CurrencyMainPage.xaml\n", screen);
            Assert.Contains("FromButton: (British Pound - GBP)", screen);
            Assert.Contains("ToButton: (Japanese Yen - JPY)", screen);
            // 1 / 192.0943 ≈ 0.005206, shown as 0.0052.
            Assert.Contains("Result: 1 GBP = 192.0943 JPY", screen);
            Assert.Contains("ReverseResult: 1 JPY = 0.0052 GBP", screen);
            Assert.Equal(300, Chart().PixelWidth);
            // Picks are saved as the captions' display text.
            Assert.Equal("British Pound - GBP", Setting("currencyFrom"));
            Assert.Equal("Japanese Yen - JPY", Setting("currencyTo"));
        }

        [Fact]
        public void APhoneSetToACommaCultureConvertsAtTheQuotedRate()
        {
            var phone = Converter();
            // Set after Converter(), because Phone.Start sets en-US.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            phone.Do("tap FromButton", "tap CurrencyListBox#0", "wait", "select currencyPivot 1", "clear AmountInput", "type AmountInput 1.2");
            // The typed 1.2 is taken as one point two, not twelve: 1.2 × 0.9215 = 1.1058, printed
            // with the German comma.
            Assert.Contains("Result: 1.2 USD = 1,1058 EUR", phone.Show());
        }

        [Fact]
        public void EditAddsAPairChosenInTheListDeletesAfterTheQuestionAndLatestShowsTheNewList()
        {
            var phone = Converter();
            phone.Do("select currencyPivot 1", "menu edit");
            Assert.Equal(9, Phone.Rows(phone.Show()).Length);
            phone.Do("tap EditFromButton", "tap CurrencyListBox#41", "tap EditToButton", "tap CurrencyListBox#61");
            string screen = phone.Show();
            Assert.StartsWith("/Currencies/CurrencyEdit.xaml\n", screen);
            Assert.Contains("EditFromButton: (British Pound - GBP)", screen);
            Assert.Contains("EditToButton: (Japanese Yen - JPY)", screen);
            phone.Do("tap EditAddButton");
            Assert.EndsWith("#9 GBP/JPY", Phone.Rows(phone.Show())[9]);

            // Cancel keeps the pair, so all ten rows remain.
            Assert.Contains("[MessageBox] Delete Confirm: Do you want to delete the currency pair: EUR/USD?", phone.Do("tap lstCurrencyEdit#0", "cancel"));
            Assert.Equal(10, Phone.Rows(phone.Show()).Length);
            // Deleting row 1 (USD/JPY) moves GBP/USD up to row 1, which the next tap asks about.
            phone.Do("tap lstCurrencyEdit#1", "ok");
            Assert.Contains("pair: GBP/USD?", phone.Do("tap lstCurrencyEdit#1", "ok"));
            string list = "EUR/USD,CAD/USD,USD/HKD,USD/CNY,AUD/USD,USD/CHF,USD/MXN,GBP/JPY";
            Assert.Equal(list, Setting("editList"));
            // currencyList holds the same pairs with CURRENCY: in front of each, e.g.
            // EUR/USD,CAD/USD becomes CURRENCY:EUR/USD,CURRENCY:CAD/USD.
            Assert.Equal("CURRENCY:" + list.Replace(",", ",CURRENCY:"), Setting("currencyList"));

            phone.Do("tap EditBackButton", "wait");
            string[] rows = Phone.Rows(phone.Show());
            // The latest pivot follows the edited list, and the new GBP/JPY row carries the price
            // the converter rounded to 192.0943.
            Assert.Equal(list.Split(','), rows.Select(r => r.Trim().Split(' ')[1]).ToArray());
            Assert.Contains("#7 GBP/JPY | ", rows[7]);
            Assert.Contains("| 192.09426074 | ", rows[7]);
        }

        [Fact]
        public void DeletingTheLastPairLeavesTheLatestAndEditListsEmpty()
        {
            var phone = Converter();
            phone.Do("select currencyPivot 1", "menu edit");
            // Row 0 is confirmed nine times, which removes every pair whatever the order.
            for (int i = 0; i < 9; i++) phone.Do("tap lstCurrencyEdit#0", "ok");
            Assert.Equal("", Setting("editList"));
            Assert.Equal("", Setting("currencyList"));
            Assert.DoesNotContain("[Unhandled]", phone.Do("tap EditBackButton", "wait"));
            Assert.Empty(Phone.Rows(phone.Show()));
            Assert.DoesNotContain("[Unhandled]", phone.Do("select currencyPivot 1", "menu edit"));
            Assert.Empty(Phone.Rows(phone.Show()));
        }

        [Fact]
        public void WithNoNetworkTheConverterShowsTheLastRateOfThePairOrNothingOnAFirstLaunch()
        {
            // A run with the server up fills a settings folder; its path is kept for the offline
            // run.
            string settings = Converter().Settings;
            // Phone.QuoteServerPort keeps the first port, so the finally restarts the server where
            // http_proxy points.
            Phone.Quotes.Stop();
            try
            {
                // A new settings folder is a first launch with nothing saved; these pivots need
                // only not crash.
                string printed = Phone.Start().Do("tap MainListBox#1", "wait", "select currencyPivot 1", "wait", "select currencyPivot 0", "wait");
                Assert.DoesNotContain("[Unhandled]", printed);
                // Reusing the earlier folder, the offline converter shows the last rate it had,
                // 0.9215.
                var phone = Phone.Start(settings);
                phone.Do("tap MainListBox#1", "wait", "select currencyPivot 1");
                Assert.Contains("Result: 1 USD = 0.9215 EUR", phone.Show());
            }
            finally { Phone.Quotes.Start(Phone.QuoteServerPort.Value); }
        }

        [Fact]
        public void AChartReplyThatIsEmptyOrNotAPictureLeavesTheChartBlank()
        {
            // A sign-in page of a public network answers every request, the chart's included.
            foreach (string body in new[] { "", "<html>Sign in to the network</html>" })
            {
                // The listener takes the quote server's port because http_proxy still names it.
                int port = Phone.QuoteServerPort.Value;
                Phone.Quotes.Stop();
                var portal = new TcpListener(IPAddress.Loopback, port);
                portal.Start();
                Task.Run(async () =>
                {
                    while (true)
                        using (TcpClient client = await portal.AcceptTcpClientAsync())
                        {
                            var reader = new StreamReader(client.GetStream());
                            // Skips the request line and headers up to the blank line; a request
                            // body is not read.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            // Content-Length is body.Length, which matches the bytes sent because
                            // both bodies are ASCII; every request gets this same 200 reply.
                            client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
                        }
                });
                // The finally stops the listener before the quote server takes the port back, so
                // the next body and later tests can bind it.
                try
                {
                    Assert.DoesNotContain("[Unhandled]", Phone.Start().Do("tap MainListBox#1", "wait", "select currencyPivot 1"));
                    Assert.Null(Chart());
                }
                finally { portal.Stop(); Phone.Quotes.Start(port); }
            }
        }

        [Fact]
        public void APairTheServiceDoesNotKnowLeavesTheConverterUsableWithItsEarlierResult()
        {
            var phone = Converter();
            phone.Do("select currencyPivot 1", "wait");
            Assert.Contains("Result: 1 USD = 0.9215 EUR", phone.Show());

            // Row 4 is ANG, as the caption shows; the service answers that pair with 404, which is
            // printed but handled.
            string printed = phone.Do("tap FromButton", "tap CurrencyListBox#4", "wait", "select currencyPivot 1");
            Assert.Contains("404 (Not Found)", printed);
            Assert.DoesNotContain("[Unhandled]", printed);
            string screen = phone.Show();
            Assert.Contains("FromButton: (Neth Antilles Guilder - ANG)", screen);
            // The result line is shown empty and stays so when a new amount is typed.
            Assert.Contains("TextBlock Result: \n", screen);
            Assert.Null(Chart());
            phone.Do("clear AmountInput", "type AmountInput 5");
            Assert.Contains("TextBlock Result: \n", phone.Show());

            // Two backs reach the converter page that showed USD to EUR; it still converts, 2 ×
            // 0.9215 = 1.8430.
            phone.Do("back", "back");
            screen = phone.Show();
            Assert.StartsWith("/Currencies/CurrencyMainPage.xaml\n", screen);
            Assert.Contains("Result: 1 USD = 0.9215 EUR", screen);
            phone.Do("clear AmountInput", "type AmountInput 2");
            Assert.Contains("Result: 2 USD = 1.8430 EUR", phone.Show());
        }
    }
}
