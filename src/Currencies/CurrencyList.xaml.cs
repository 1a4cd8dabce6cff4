/*
 * Shows every supported currency as a row and writes the tapped one into whichever slot the
 * calling page asked for. Before navigating here, the caller sets CurrencyMainPage.whichButton,
 * and for the edit page also CurrencyEdit.editWhichButton. The selection handler reads those
 * static fields to choose the target. A from, to or news choice goes into both a CurrencyMainPage
 * static field and application settings. An edit choice goes into a CurrencyEdit static field. The
 * handler then sets CurrencyMainPage.pivotPage and returns to the main currency page. A row's
 * position in the list box equals its index in the static currencyList array, which is how a
 * selection is turned back into a currency label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;

namespace FinancialCalculators.Currencies
{
    public partial class CurrencyList : PhoneApplicationPage
    {
        /// <summary>
        /// Labels take the form "Name - CODE", and the whole label, not just the code, is what gets
        /// stored. Public and static so other pages see the same list. Its order fixes both the
        /// display order and the index lookup in the selection handler.
        /// </summary>
        public static string[] currencyList = {
                "U.S. Dollar - USD",
                "Euro - EUR",
                "UAE Dirham - AED",
                "Albanian Lek - ALL",
                "Neth Antilles Guilder - ANG",
                "Argentine Peso - ARS",
                "Australian Dollar - AUD",
                "Aruba Florin - AWG",
                "Barbados Dollar - BBD",
                "Bangladesh Taka - BDT",
                "Bulgarian Lev - BGN",
                "Bahreini Dinar - BHD",
                "Burundi Franc - BIF",
                "Bermuda Dollar - BMD",
                "Brunei Dollar - BND",
                "Bolivian Boliviano - BOB",
                "Brazilian Real - BRL",
                "Bahamian Dollar - BSD",
                "Bhutan Ngultrum - BTN",
                "Botswana Pula - BWP",
                "Belarus Rouble - BYR",
                "Belize Dollar - BZD",
                "Canadian Dollar - CAD",
                "Swiss Franc - CHF",
                "Chilean Peso - CLP",
                "Chinese Yuan - CNY",
                "Colombian Peso - COP",
                "Costa Rica Colon - CRC",
                "Cuban Peso - CUP",
                "Czech Koruna - CZK",
                "Dijibouti Franc - DJF",
                "Danish Krone - DKK",
                "Dominican Peso - DOP",
                "Algerian Dinar - DZD",
                "Equador Sucre - ECS",
                "Estonian Kroon - EEK",
                "Egyptian Pound - EGP",
                "Eritrea Nakfa - ERN",
                "Ethopian Birr - ETB",
                "Fiji Dollar - FJD",
                "Falkland Island Pound - FKP",
                "British Pound - GBP",
                "Ghanian Cedi - GHC",
                "Gibraltar Pound - GIP",
                "Gambian Dalasi - GMD",
                "Guinea Franc - GNF",
                "Guatemala Quetzal - GTQ",
                "Guyana Dollar - GYD",
                "Honduras Lempira - HNL",
                "Hong Kong Dollar - HKD",
                "Croatian Kuna - HRK",
                "Haiti Gourde - HTG",
                "Hungarian Forint - HUF",
                "Indonesian Rpiah - IDR",
                "Israeli Shekel - ILS",
                "Indian Rupee - INR",
                "Iraqui Dinar - IQD",
                "Iran Rial - IRR",
                "Iceland Krona - ISK",
                "Jamaican Dollar - JMD",
                "Jordania Dinar - JOD",
                "Japanese Yen - JPY",
                "Kenyan Shilling - KES",
                "Cambodia Riel - KHR",
                "Comoros Franc - KMF",
                "Korean Won - KRW",
                "Kuwaiti Dinar - KWD",
                "Cayman Islands Dollar - KYD",
                "Kazakhstan Tenge - KZT",
                "Lao Kip - LAK",
                "Lebanese Pound - LBP",
                "Sri Lanka Rupee - LKR",
                "Liberian Dollar - LRD",
                "Lesoto Loti - LSL",
                "Lithuanian Lita - LTL",
                "Latvian Lat - LVL",
                "Libyan Dinar - LYD",
                "Moroccan Dirham - MAD",
                "Moldovan Leu - MDL",
                "Macedonian Denar - MKD",
                "Myanmar Kyat - MMK",
                "Mongolian Tukrik - MNT",
                "Macau Pataca - MOP",
                "Mauritania Ougulya - MRO",
                "Maltese Lira - MTL",
                "Mauritius Rupee - MUR",
                "Maledives Rufiyaa - MVR",
                "Malawi Kwacha - MWK",
                "Mexican Peso - MXN",
                "Malaysian Ringgit - MYR",
                "Namibian Dollar - NAD",
                "Nigerian Naira - NGN",
                "Nicaragua Cordoba - NIO",
                "Norwegian Krone - NOK",
                "Nepalese Rupee - NPR",
                "North Korean Won - NPW",
                "New Zealand Dollar - NZD",
                "Omani Rial - OMR",
                "Panama Balboa - PAB",
                "Peruvian Nuevo Sol - PEN",
                "Papua New Guinea Kina - PGK",
                "Philipine Peso - PHP",
                "Pakistani Rupee - PKR",
                "Polish Zloty - PLN",
                "Paraquayan Guarani - PYG",
                "Qatar Rial - QAR",
                "Romanian New Leu - RON",
                "Russian Roubel - RUB",
                "Rwanda Franc - RWF",
                "Saudi Arabian Riyal - SAR",
                "Solomon Islands Dollar - SBD",
                "Seychelles Rupee - SCR",
                "Sudanese Pound - SDG",
                "Swedish Krona - SEK",
                "Singapore Dollar - SGD",
                "St Helena Pound - SHP",
                "Slovenian Tolar - SIT",
                "Slovak Koruna - SKK",
                "Sierra Leone Leone - SLL",
                "Somali Shilling - SOS",
                "Sao Tome Dobra - STD",
                "El Salvador Colon - SVC",
                "Syrian Pound - SYP",
                "Swaziland Lilageni - SZL",
                "Thai Baht - THB",
                "Tunisian Dinar - TND",
                "Tonga Pa'ang - TOP",
                "Turkish Lira - TRY_",
                "Trinidad & Tobago Dollar - TTD",
                "Taiwan Dollar - TWD",
                "Tanzanian Shilling - TZS",
                "Ukraine Hryvnia - UAH",
                "Ugandan Shilling - UGX",
                "Uruguayan New Peso - UYU",
                "Venezuelan Bolivar - VEB",
                "Vietnam Dong - VND",
                "Vanuatu Vatu - VUV",
                "Samoa Tala - WST",
                "CFA Franc (BEAC) - XAF",
                "Silver Ounces - XAG",
                "Aluminium Ounces - XAL",
                "Gold Ounces - XAU",
                "East Caribbean Dollar - XCD",
                "CFA Franc (BCEAO) - XOF",
                "Paladium Ounces - XPD",
                "Pacific Franc - XPF",
                "Platinum Ounces - XPT",
                "Yemen Riyal - YER",
                "South African Rand - ZAR",
                "Zambian Kwacha - ZMK",
                "Zimbabwe Dollar - ZWD"
        };

        /// <summary>
        /// Holds one row per currencyList entry in the same order and serves as the list box's item
        /// source.
        /// </summary>
        private ObservableCollection<CurrencyEditItem>  currencyItems = new ObservableCollection<CurrencyEditItem> ();

        public CurrencyList()
        {
            InitializeComponent();

            // PhoneLightThemeVisibility is Visible under the light theme, so striped rows use
            // #FCF6CF there and #393939 otherwise.
            string color = "#393939";
            Visibility curVisibility = (Visibility)Resources["PhoneLightThemeVisibility"];
            if (curVisibility == Visibility.Visible)
                color = "#FCF6CF";

            // Rows are built once for each page instance.
            for(int i=0; i<currencyList.Length;i++)
            {
                 // Integer division makes i/2*2 equal i only for even i, so even rows are
                 // transparent and odd rows get the stripe colour. For example, i = 3 gives 1*2 =
                 // 2, a stripe, and i = 4 gives 4, transparent.
                 currencyItems.Add( new CurrencyEditItem { name = currencyList[i], 
                     backgroundColor= i/2*2==i?"Transparent":color  });
            }
            CurrencyListBox.ItemsSource = currencyItems;
        }

        private void CurrencyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choices are written to the application-wide settings store that the other currency
            // pages share.
            System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
            // Pivot index handed to the main currency page: 1, or 2 when the news currency is
            // being chosen.
            int pivotPage = 1;
            int currSelectedItem = CurrencyListBox.SelectedIndex;
            // -1 means nothing is selected, which also happens when this handler clears the
            // selection below.
            if (currSelectedItem != -1)
            {
                // update the currency settings
                if (CurrencyMainPage.whichButton.Equals("from"))
                {
                    // Both the static field that CurrencyMainPage reads and the settings entry are
                    // updated, so the page and later reads of the setting see the same choice.
                    CurrencyMainPage.fromCurrencyName = currencyList[currSelectedItem];
                    settings["currencyFrom"] = currencyList[currSelectedItem];
                }
                else if (CurrencyMainPage.whichButton.Equals("to"))
                {
                    settings["currencyTo"] = currencyList[currSelectedItem];
                    CurrencyMainPage.toCurrencyName = currencyList[currSelectedItem];
                }
                else if (CurrencyMainPage.whichButton.Equals("news"))
                {
                    CurrencyMainPage.defaultNewsCurrency = currencyList[currSelectedItem];
                    settings["currencyNews"] = currencyList[currSelectedItem];
                    pivotPage = 2;
                }
                else if (CurrencyMainPage.whichButton.Equals("edit"))
                {
                    // Edit choices go only into CurrencyEdit's static fields, not into settings.
                    // Any editWhichButton value other than "from" sets the to-currency.
                    if (CurrencyEdit.editWhichButton.Equals("from"))
                    {
                        CurrencyEdit.editFromCurrencyName = currencyList[currSelectedItem];
                    }
                    else
                    {
                        CurrencyEdit.editToCurrencyName = currencyList[currSelectedItem];
                    }
                    NavigationService.Navigate(new Uri("/Currencies/CurrencyEdit.xaml", UriKind.Relative));
                }

                // Clearing the selection lets the same currency be tapped again. It raises this
                // handler once more with -1, and that nested call finishes before the assignment
                // below, so the outer call's pivot value is the one left set.
                CurrencyListBox.SelectedIndex = -1;
            }
            // The static pivot index is set before navigating, so it is already in place when the
            // main currency page is shown. An edit choice has already gone to the edit page.
            CurrencyMainPage.pivotPage = pivotPage;
            if (!CurrencyMainPage.whichButton.Equals("edit"))
                NavigationService.Navigate(new Uri("/Currencies/CurrencyMainPage.xaml", UriKind.Relative));
            
        }
    }
}
