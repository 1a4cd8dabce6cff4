/*
 * Converts an amount between two currencies and lists live quotes for a set of currency pairs.
 * When the page is built it reads saved choices from isolated storage, then starts two downloads:
 * a chart image for the pair, and a quote reply. The quote reply is cached, stripped of JSON
 * punctuation and split by position to get the rate, which calc then applies to the amount box.
 * Static fields hold the chosen currency names, the pivot page and which button opened the list
 * page, and they outlive any one instance of the page. Showing pivot 0 fetches the quote list,
 * which is split on separators into Currency rows for the list box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Advertising.Mobile.UI;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;

namespace FinancialCalculators.Currencies
{
    public partial class CurrencyMainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Comma-separated pairs, each with an exchange prefix, sent as the query for the
        /// latest-quotes pivot. InitializeSettings replaces this with the saved list, with any
        /// slashes removed, when one exists.
        /// </summary>
        public static string DEFAULT_CURRENCY = "CURRENCY:EURUSD,CURRENCY:USDJPY,CURRENCY:GBPUSD,CURRENCY:CADUSD,CURRENCY:USDHKD,CURRENCY:USDCNY,CURRENCY:AUDUSD,CURRENCY:USDCHF,CURRENCY:USDMXN";
        #region currency variables

        /// <summary>
        /// Display names have the form "Name - CODE". The code is the text after the first dash,
        /// trimmed, so "U.S. Dollar - USD" gives USD.
        /// </summary>
        public static string fromCurrencyName = "U.S. Dollar - USD";
        public static string toCurrencyName = "EURO - EUR";
        public static string defaultNewsCurrency = "U.S. Dollar - USD";
        /// <summary>
        /// Records which control opened another page: "from", "to" or "edit".
        /// </summary>
        public static string whichButton = "from";
        /// <summary>
        /// Applied in StartLoadingData, after which OnNavigatedTo can override it from the saved
        /// setting.
        /// </summary>
        public static int pivotPage = 0;

        
        /// <summary>
        /// Units of the to-currency per one from-currency. It stays zero until a rate parses, and
        /// calc does nothing while it is zero.
        /// </summary>
        public double dExchRate;
        /// <summary>
        /// Field initializers run before the constructor, so these take the codes from the static
        /// names as they stand at that moment. InitializeSettings overwrites them when saved names
        /// exist.
        /// </summary>
        string fromCurr = fromCurrencyName.Substring(fromCurrencyName.IndexOf('-') + 1).Trim();
        string toCurr = toCurrencyName.Substring(toCurrencyName.IndexOf('-') + 1).Trim();

        /// <summary>
        /// Replaced in StartLoadingData with the pair built from the current codes.
        /// </summary>
        public static String chartUrl = "http://chart.finance.yahoo.com/t?lang=en-US&region=US&width=300&height=180&s=USDEUR=X";
        public DownloadImage chartDownload;

        public string[] currencyArr;
        public static readonly DependencyProperty IsSearchingProperty = DependencyProperty.Register("IsSearching", typeof(bool), typeof(Page), new PropertyMetadata(false));

        /// <summary>
        /// Application-wide settings store. The keys used here are currencyFrom, currencyTo,
        /// currencyNews, currencyList, currentPivotIndex, and currencyResult followed by the pair
        /// code.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        #endregion


        public CurrencyMainPage()
        {
            InitializeComponent();
            IsSearching = true;
            // Stores pivot 0 before navigation completes, so OnNavigatedTo, which runs after the
            // constructor, opens the first pivot and not one saved by an earlier instance.
            settings["currentPivotIndex"] = 0;
            StartLoadingData();

            // Hidden because pivot 0 is the starting page. currencyPivot_SelectionChanged shows
            // the bar again only on pivot 1.
            this.ApplicationBar.IsVisible = false;
        }

        private void StartLoadingData()
        {
            // Must run first so the button labels, codes and URLs below use the saved choices.
            InitializeSettings();

            FromButton.Content = fromCurrencyName;
            ToButton.Content = toCurrencyName;
            currencyPivot.SelectedIndex = CurrencyMainPage.pivotPage;

            // The pair is the from code followed by the to code, so USD and EUR give USDEUR=X.
            chartUrl = "http://chart.finance.yahoo.com/t?lang=en-US&region=US&width=300&height=180&s=" + fromCurr + toCurr + "=X";
            chartDownload = new DownloadImage();
            // The handler is attached before the request starts, so the completion is not missed.
            chartDownload.ImageDownLoadDone += new DownloadImage.ImageDownLoadDoneEvent(ImageDownLoadEventMethod);
            chartDownload.GetWebPicture(chartUrl);

            // Asks for a single pair, so the reply holds one quote object; RateDownLoadEventMethod
            // reads its fields by position.
            string rateUrl = "http://finance.google.com/finance/info?client=ig&q=CURRENCY:" + fromCurr + toCurr;

            DownloadHttpResource rateDownload = new DownloadHttpResource();
            rateDownload.DownLoadDone += new DownloadHttpResource.DownLoadDoneEvent(RateDownLoadEventMethod);
            rateDownload.GetWebResource(rateUrl);
        }

        private void InitializeSettings()
        {
            // Each key is read only when it is present and non-null. An absent key leaves the
            // static default in place.
            if(settings.Contains("currencyFrom") && settings["currencyFrom"]!=null) { 
                fromCurrencyName = (string)settings["currencyFrom"];
                fromCurr = fromCurrencyName.Substring(fromCurrencyName.IndexOf('-') + 1).Trim();
            }

            if(settings.Contains("currencyTo") && settings["currencyTo"] !=null) {
                toCurrencyName = (string)settings["currencyTo"];
                toCurr = toCurrencyName.Substring(toCurrencyName.IndexOf('-') + 1).Trim();
            }

            if(settings.Contains("currencyNews") && settings["currencyNews"] != null) {
                defaultNewsCurrency = (string)settings["currencyNews"];
            }

            if(settings.Contains("currencyList") && settings["currencyList"]!=null && !settings.Equals("")) {
                DEFAULT_CURRENCY = (string)settings["currencyList"];
                // Removing slashes turns a saved entry like CURRENCY:EUR/USD into CURRENCY:EURUSD,
                // the form the query uses.
                DEFAULT_CURRENCY = DEFAULT_CURRENCY.Replace("/","");
            }
        }

        /// <summary>
        /// refresh exchange rate
        /// </summary>
        private void RateDownLoadEventMethod(bool error, string str)
        {
            // The last reply is kept for each pair.
            string cacheKey = "currencyResult" + fromCurr + toCurr;
            //If Internet not available - use last values
            if (str != null && !str.Equals(""))
            {
                // A non-empty reply is cached for its pair so the next call for that pair with no
                // reply can fall back to it. If there is no reply and no cache, nothing is shown.
                settings[cacheKey] = str;
            }
            else
            {
                if(settings.Contains(cacheKey) && settings[cacheKey]!=null && !settings.Equals("")) { 
                    str = (string)settings[cacheKey];
                }
            }
            if (String.IsNullOrEmpty(str)) return;

            //Remove unnecessary string
            str=str.Replace("//","");
            // Once brackets and braces are gone, only "key":"value" pairs joined by commas remain.
            str=str.Replace("[","");
            str = str.Replace("{", "");
            str = str.Replace("]", "");
            str = str.Replace("}", "");

            //split string into array
            String[] results = str.Split(',');
            // Takes the fourth field by position. With the field order shown in
            // CurrenciesDownLoadEventMethod (id, t, e, l), that is the "l" price.
            String filteredStr = results[3];
            // Splitting "l":"0.9776" on colons puts the quoted value at index 1.
            String[] finalResults = filteredStr.Split(':');

            if (finalResults != null && finalResults.Length > 1)
            {
                try
                {
                    filteredStr = finalResults[1];
                    filteredStr = filteredStr.Replace("\"", "");
                    filteredStr = filteredStr.Trim();
                    // The service writes the rate with a dot whatever the phone's culture. A failed
                    // parse leaves the previous rate in place, and the conversion is not refreshed.
                    dExchRate = Double.Parse(filteredStr, System.Globalization.CultureInfo.InvariantCulture);
                    // Re-runs the conversion so the amount already in the box uses the new rate.
                    calc();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// refresh chart
        /// </summary>
        private void ImageDownLoadEventMethod(bool error, BitmapImage image, byte[] imageArray)
        {
            // Assigns the image the download delivers, without looking at the error flag.
            this.Chart.Source = image;
        }

        /// <summary>
        /// From button: navigate to list page
        /// </summary>
        private void FromButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Currencies/CurrencyList.xaml", UriKind.Relative));
            // Set right after Navigate. ToButton_Click sets "to" and the edit menu item sets
            // "edit".
            CurrencyMainPage.whichButton = "from";
        }

        private void ToButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Currencies/CurrencyList.xaml", UriKind.Relative));
            CurrencyMainPage.whichButton = "to";
        }

        /// <summary>
        /// Wraps IsSearchingProperty. It is set true in the constructor and false when the quote
        /// list reply arrives.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return (bool)GetValue(IsSearchingProperty);
            }
            set
            {
                SetValue(IsSearchingProperty, value);
            }


        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //if there is a setting for latest pivot index, open that
            if (settings.Contains("currentPivotIndex") && settings["currentPivotIndex"]!=null)
            {
                // A fresh page finds the 0 stored by its constructor. A page navigated back to
                // finds the index saved by OnNavigatedFrom.
                currencyPivot.SelectedIndex = (int)settings["currentPivotIndex"];
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Saved on leaving so that returning to this page restores the same pivot.
            settings["currentPivotIndex"] = currencyPivot.SelectedIndex;
        }

        private void AmountInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each edit re-runs the conversion, so results follow the text as it is typed.
            calc();
        }

        /// <summary>
        /// Input for amount can only be numbers
        /// </summary>
        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {

            // Platform key codes 48–57 are the top-row digits, 190 is the period, and 8 and 46 are
            // backspace and delete. Every other key is swallowed.
            if (e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57) || e.PlatformKeyCode == 8 || e.PlatformKeyCode == 46)
            {
                // only number or decimal point, or a correction 
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Calculate the amount with currency exchange rate
        /// </summary>
        private void calc()
        {
            //Get amount
            String strAmount = AmountInput.Text;

            // Empty text, or no rate yet, leaves the previous results on screen. Text that fails to
            // parse does the same, because the catch only logs.
            if (!"".Equals(strAmount) && dExchRate != 0)
            {
                try
                {
                    //Compute results and display
                    // The amount box takes only digits and the dot (see AmountInput_KeyDown).
                    Double dAmount = Double.Parse(strAmount, System.Globalization.CultureInfo.InvariantCulture);
                    // Converts from → to. For amount 100 at rate 0.75 this shows 75.0000, and the
                    // reverse line shows 133.3333.
                    Double dResult = dAmount * dExchRate;
                    // N4 gives four decimals with group separators in the phone's current culture.
                    String strResult = dResult.ToString("N4");
                    String strResText = strAmount + " " + fromCurr;
                    strResText += " = ";
                    strResText = strResText + strResult + " " + toCurr;
                    Result.Text = strResText;

                    // The reverse direction divides by the rate; the guard above ensures dExchRate
                    // is non-zero here.
                    String reverseResult = (dAmount / dExchRate).ToString("N4");
                    String reverseResultText = strAmount + " " + toCurr;
                    reverseResultText += " = ";
                    reverseResultText = reverseResultText + reverseResult + " " + fromCurr;
                    ReverseResult.Text = reverseResultText;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                }
            }
        }

        private void Chart_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// When the user goes to the latest currencies page
        /// the information is reloaded and the display refreshed
        /// </summary>
        private void currencyPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every visit to pivot 0 starts a fresh download of the whole quote list.
            if (currencyPivot.SelectedIndex == 0)
            {
                string currList = CurrencyMainPage.DEFAULT_CURRENCY;
                string listUrl = "http://finance.google.com/finance/info?client=ig&q=" + currList;
                DownloadHttpResource listDownload = new DownloadHttpResource();
                listDownload.GetWebResource(listUrl);
                listDownload.DownLoadDone += new DownloadHttpResource.DownLoadDoneEvent(CurrenciesDownLoadEventMethod);
            }

            if(currencyPivot.SelectedIndex == 0)
            {
                this.ApplicationBar.IsVisible = false;
            }

            if (currencyPivot.SelectedIndex == 1)
            {
                this.ApplicationBar.IsVisible = true;
            }
        }
        /// <summary>
        /// Display the currency price in the Latest Currency pivot
        /// </summary>
        private void CurrenciesDownLoadEventMethod(bool error, string str)
        {
            // Cleared before the checks, so an error or an empty reply still ends the searching
            // state.
            IsSearching = false;
            if (error || String.IsNullOrEmpty(str)) return;

            //Remove unnecessary string
            str = str.Replace(",{", ";");
            // The ",{" between quote objects was turned into ";" just above, before the braces are
            // removed, so each quote's fields stay together and the quotes can be split apart on
            // semicolons.
            str=str.Replace("//","");
            str=str.Replace("[","");
            str = str.Replace("{", "");
            str = str.Replace("]", "");
            str = str.Replace("}", "");


            string[] results = str.Split(';');
            // Holds one pair code per quote, in the same order as the rows.
            currencyArr = new string[results.Length];
            ObservableCollection<Currency> currencyPriceCollection = new ObservableCollection<Currency>();

            //for each currency there is a string returned
            //format {"id":"2501789","t":"AUDUSD","e":"CURRENCY","l":"0.9776","l_fix":"0.98","l_cur":"0.9776","s":"0","ltt":"4:05PM GMT","lt":"Nov 24, 3:52PM GMT","c":"-0.0010","cp":"-0.10"}
            for (int i = 0; i < results.Length; i++)
            {
                String resultString = results[i];
                // Replacing ," with ; splits between fields but not at the comma inside a value
                // such as "Nov 24, 3:52PM GMT", because no quote follows that comma.
                resultString = resultString.Replace(",\"", ";");
                string[] items = resultString.Split(';');
                // In the sample order items[1] is the "t" field, so this stores a pair code such
                // as AUDUSD.
                currencyArr[i] = processItem(items[1]);
                //Default background color
                String changeColor = "White";

                //divide the string into categories and values and store in dictionary
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                for (int j = 0; j < items.Length; j++)
                {
                    String itemStr = items[j];
                    // The key is the text before the first colon and the value is everything after
                    // it, so "lt":"Nov 24, 3:52PM GMT" keeps the colon in its time.
                    string key = itemStr.Substring(0, itemStr.IndexOf(':')).Trim();
                    key = key.Replace("\"", "");
                    string value = itemStr.Substring(itemStr.IndexOf(':') + 1).Trim();
                    value = value.Replace("\"", "");
                    dictionary.Add( key, value);
                }

                // The sign of "c" picks the colour: a leading + gives green, a leading - gives
                // red, and anything else stays white.
                if (dictionary["c"].StartsWith("+"))
                    changeColor = "LimeGreen";
                if (dictionary["c"].StartsWith("-"))
                    changeColor = "Red";
                
                //Alternative background color
                String backgroundColor = "#393939";
                // On the light theme the stripe colour is light; otherwise it stays dark grey.
                Visibility theme = (Visibility)Resources["PhoneLightThemeVisibility"];
                if (theme == Visibility.Visible)
                    backgroundColor = "#FCF6CF";

                // Rows alternate: even indexes are transparent and odd ones take the stripe
                // colour. The name gets a slash after three letters, so AUDUSD shows as AUD/USD.
                currencyPriceCollection.Add(new Currency()
                {
                    name = dictionary["t"].Insert(3, "/"),
                    price = dictionary["l"],
                    change = dictionary["c"],
                    changePer = dictionary["cp"] + "%",
                    tradeTime = dictionary["lt"],
                    changeColor = changeColor,
                    backgroundColor = (i % 2 == 0) ? "Transparent" : backgroundColor
                }
                );

            }

            // Replaces the whole list on each download rather than updating rows in place.
            lstCurrencies.ItemsSource = currencyPriceCollection;
        }

        private string processItem(string str)
        {
            // Returns what follows the first colon, with quotes removed and trimmed: "t":"AUDUSD"
            // gives AUDUSD.
            string value = str.Substring(str.IndexOf(':') + 1);
            value = value.Replace("\"", "");
            value = value.Trim();
            return value;
        }

        private void lstCurrencies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


        }

        private void ApplicationBarMenuItemEdit_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Currencies/CurrencyEdit.xaml", UriKind.Relative));
            // Set right after Navigate, like the From and To buttons, so whichButton reads "edit".
            CurrencyMainPage.whichButton = "edit";
        }

       



    }
}
