/*
 * Edits the saved list of currency pairs kept in isolated-storage application settings. Static
 * fields hold the chosen from and to names and which side a trip to the currency list page is for,
 * so they outlive each page instance. Adding or deleting a pair rewrites two settings together:
 * editList, with comma-joined pairs such as USD/EUR, and currencyList, where each pair carries a
 * CURRENCY: prefix. The list starts from the saved editList or, if that is missing or empty, from
 * CurrencyMainPage.DEFAULT_CURRENCY with its prefixes removed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;


/*******************************************************************
 * This file is used to edit the currency pairs we have.
 * Include:
 * Edit the currency page we are using
 * Add new currency pair
 * Delete the currency pair!
 *
*******************************************************************/
namespace FinancialCalculators.Currencies
{
    public partial class CurrencyEdit : PhoneApplicationPage
    {   // The variable used for the edit currency page
        /// <summary>
        /// These are static so the chosen names and the side being edited survive navigation
        /// between page instances; the defaults apply until something sets them.
        /// </summary>
        public static string editWhichButton = "from";
        public static string editFromCurrencyName = "U.S. Dollar - USD";
        public static string editToCurrencyName = "EURO - EUR";

        // The currency pairs shown in the list
        private ObservableCollection<String> editList;
        
        // get the settings data
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public CurrencyEdit()
        {
            InitializeComponent();
            
            // Init the currency pair things
            InitializeSettings();

            EditFromButton.Content = editFromCurrencyName;
            EditToButton.Content = editToCurrencyName;
        }

        // The initial list we should read from the memory!
        private void InitializeSettings()
        {   
            // Removing every CURRENCY: prefix turns the default string into the same
            // comma-separated form that is saved under editList.
            string pairList = CurrencyMainPage.DEFAULT_CURRENCY.Replace("CURRENCY:", "");
            // A missing, null or empty saved value falls back to the default list.
            if (settings.Contains("editList") && settings["editList"] != null && !((String)settings["editList"]).Equals(""))
            {
                pairList = (String)settings["editList"];
            }
            String[] pairs = pairList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            editList = new ObservableCollection<String>();
            for (int i=0; i< pairs.Length; i++)
            {   // Make sure we have the correct data structure
                String pair = pairs[i];
                // Entries without a slash get one inserted after the third character, so USDEUR
                // becomes USD/EUR.
                if (pair.IndexOf('/') == -1)
                {
                    pair = pair.Insert(3, "/");
                }
                editList.Add(pair);
            }
            lstCurrencyEdit.ItemsSource = editList;
        }

        // Navigate to the currency lists and set the edit flag
        private void EditFromButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Currencies/CurrencyList.xaml", UriKind.Relative));
            // This tells the currency list page which side its choice is for.
            editWhichButton = "from";
        }

        // Navigate to the currency lists and set the edit flag like "to"
        private void EditToButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Currencies/CurrencyList.xaml", UriKind.Relative));
            editWhichButton = "to";
        }

        // To add a new currency pair:
        private void EditAddButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the text after the first hyphen, so U.S. Dollar - USD yields USD; a name
            // without a hyphen stays whole, because IndexOf returns -1 and Substring then starts
            // at 0.
            string fromCurrency = editFromCurrencyName.Substring(editFromCurrencyName.IndexOf('-') + 1).Trim();
            string toCurrency = editToCurrencyName.Substring(editToCurrencyName.IndexOf('-') + 1).Trim();
            string currencyPair = fromCurrency + "/" + toCurrency;
            // Add the new currency pair
            editList.Add (currencyPair);
            // The new list of the currency pair
            String [] currentEditList = editList.ToArray();

            // Rebuilds both settings strings from the list in order: pairs A and B give editList
            // A,B and currencyList CURRENCY:A,CURRENCY:B; the list is not empty here because a
            // pair was just added.
            String editListString = currentEditList[0];
            String currencyString = "CURRENCY:" + currentEditList[0];
            for (int i= 1; currentEditList.Length > 1 && i<currentEditList.Length; i++)
            {
                editListString = editListString + "," + currentEditList[i];
                currencyString = currencyString + ",CURRENCY:" + currentEditList[i];
            }
            // Both keys are written together so that editList and currencyList describe the same
            // pairs.
            settings["editList"] = editListString;
            // We also need to change the currency list
            settings["currencyList"] = currencyString;
            // editList is already the ItemsSource, and as an ObservableCollection it updates the
            // list display itself.
            lstCurrencyEdit.ItemsSource = editList;
        }

        // Delete a selected currency pair:
        private void lstCurrencyEdit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing any item asks whether to delete it; -1 means nothing is selected.
            int current = lstCurrencyEdit.SelectedIndex;
            if (current != -1)
            {
                if (MessageBox.Show("Do you want to delete the currency pair: " + lstCurrencyEdit.Items[current].ToString() + "?", "Delete Confirm", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    editList.RemoveAt(current);  // remove the corresponds edit lists
                    
                    // The settings strings are rebuilt from the shortened list in the same way as
                    // in EditAddButton_Click; deleting the last pair saves both as empty.
                    String[] currentEditList = editList.ToArray();

                    String editListString = currentEditList.Length > 0 ? currentEditList[0] : "";
                    String currencyString = currentEditList.Length > 0 ? "CURRENCY:" + currentEditList[0] : "";
                    for (int i = 1; currentEditList.Length > 1 && i < currentEditList.Length; i++)
                    {
                        editListString = editListString + "," + currentEditList[i];
                        currencyString = currencyString + ",CURRENCY:" + currentEditList[i];
                    }
                    settings["editList"] = editListString;
                    // We also need to change the currency list
                    settings["currencyList"] = currencyString;
                    lstCurrencyEdit.ItemsSource = editList;
                }
                    
            }
        }

        private void EditBackButton_Click(object sender, RoutedEventArgs e)
        {
            // This navigates forward to the main currency page rather than stepping back through
            // the journal.
            NavigationService.Navigate(new Uri("/Currencies/CurrencyMainPage.xaml", UriKind.Relative));
        }
    }
}
