/*
 * Builds the start page's calculator list and sends a tapped entry to its calculator page.
 * OnNavigatedTo runs on every arrival and takes the comma-separated CALC_LIST setting, or
 * MainViewModel.defaultAppList when none is stored. It pairs each name with an icon path. The
 * selection handler compares the tapped item's name with fixed titles, so those titles, the icon
 * dictionary keys and the stored list entries must match exactly. The reset menu item deletes
 * CALC_LIST, so the next arrival falls back to the default list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace FinancialCalculators
{
    public partial class MainPage : PhoneApplicationPage
    {

        /// <summary>
        /// Only the CALC_LIST entry of the shared application settings is read or removed here.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises it again with index -1, and
            // that call returns here.
            if (MainListBox.SelectedIndex == -1)
                return;
            // The cast relies on the list box being bound to ItemViewModel objects, as
            // OnNavigatedTo sets up.
            ItemViewModel currItem = (ItemViewModel)MainListBox.SelectedItem;
            // depends on the selected items, navigate to different pages
            if (currItem.LineOne.Equals("TVM Calculator"))
            {
                NavigationService.Navigate(new Uri("/TVMCalculator/TVMCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Loan Calculator"))
            {
                NavigationService.Navigate(new Uri("/LoanCalculator/LoanCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Currency Converter"))
            {
                // The converter page needs a network connection. With none, the user is alerted
                // and the handler stops before navigating.
                bool connectionCheck = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                if (!connectionCheck)
                {
                    MessageBox.Show("No network connection. The calculator will terminate.", "Alert", MessageBoxButton.OK);
                    return;
                }
                NavigationService.Navigate(new Uri("/Currencies/CurrencyMainPage.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Compound Interest Calculator"))
            {
                NavigationService.Navigate(new Uri("/InterestCalculator/InterestCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Tip Calculator"))
            {
                NavigationService.Navigate(new Uri("/TipCalculator/TipCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Retirement/401k Calculator"))
            {
                NavigationService.Navigate(new Uri("/Calculator401k/Calculator401k.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("APR Calculator"))
            {
                NavigationService.Navigate(new Uri("/APRCalculator/APRCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Credit Card Payoff Calculator"))
            {
                NavigationService.Navigate(new Uri("/CreditCardPayoffCalculator/CreditCardPayoffCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("ROI Calculator"))
            {
                NavigationService.Navigate(new Uri("/ROICalculator/ROICalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Auto Loan Calculator"))
            {
                NavigationService.Navigate(new Uri("/AutoLoanCalculator/AutoLoanCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Credit Card Minimum Payment"))
            {
                NavigationService.Navigate(new Uri("/CreditCardMinimumCalculator/CreditCardMinimumCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("Discount and Tax Calculator"))
            {
                NavigationService.Navigate(new Uri("/DiscountTaxCalculator/DiscountTaxCalculator.xaml", UriKind.Relative));
            }
            else if (currItem.LineOne.Equals("IRR NPV Calculator"))
            {
                NavigationService.Navigate(new Uri("/IRRNPVCalculator/IRRNPVCalculator.xaml", UriKind.Relative));
            }
            else
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?selectedItem=" + MainListBox.SelectedIndex, UriKind.Relative));

            // Resetting the selection lets the same entry be tapped again later.
            MainListBox.SelectedIndex = -1;
        }

        // Load data for the ViewModel Items when the page is loaded
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsDataLoaded check keeps LoadData from running again when the page is loaded
            // again.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }

        private void ApplicationBarMenuItemInfo_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItemEdit_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/EditList.xaml", UriKind.Relative));
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The list is rebuilt on each arrival, so a CALC_LIST changed on another page shows as
            // soon as the user comes back.
            ObservableCollection<ItemViewModel> items = new ObservableCollection<ItemViewModel>();
            // populate the list
            Dictionary<string, string> imagePaths = new Dictionary<string, string>();
            imagePaths.Add("TVM Calculator", "Images/icon_tvm.png");
            imagePaths.Add("Currency Converter", "Images/icon_currency.png");
            imagePaths.Add("Loan Calculator", "Images/icon_loan.png");
            imagePaths.Add("Compound Interest Calculator", "Images/icon_interest.png");
            imagePaths.Add("Credit Card Payoff Calculator", "Images/icon_credit.png");
            imagePaths.Add("Retirement/401k Calculator", "Images/icon_401k.png");
            imagePaths.Add("Tip Calculator", "Images/icon_tip.png");
            imagePaths.Add("APR Calculator", "Images/icon_apr.png");
            imagePaths.Add("ROI Calculator", "Images/icon_roi.png");
            imagePaths.Add("Auto Loan Calculator", "Images/icon_auto.png");
            imagePaths.Add("Credit Card Minimum Payment", "Images/icon_cc_min.png");
            imagePaths.Add("Discount and Tax Calculator", "Images/icon_sale.png");
            imagePaths.Add("IRR NPV Calculator", "Images/icon_irr_nvp.png");

            // Example: a stored "Tip Calculator,Loan Calculator" gives those two rows in that
            // order. Split does not trim, so a space after a comma becomes part of the next name.
            string[] appList = MainViewModel.defaultAppList;
            if(settings.Contains("CALC_LIST")&& settings["CALC_LIST"]!=null)
            {
                string selected = (string)settings["CALC_LIST"];
                appList = selected.Split(',');
            }
            
            for (int i = 0; i < appList.Length; i++)
            {
                
                // Every name must be a key of imagePaths, or the indexer throws
                // KeyNotFoundException. LineTwo carries the icon path and LineThree a fixed
                // placeholder.
                items.Add(new ItemViewModel() { LineOne = appList[i], LineTwo = imagePaths[appList[i]], LineThree = "Not used" });
            }
            MainListBox.ItemsSource = items;
            
            
        }

        private void ApplicationBarMenuItemReset_Click(object sender, EventArgs e)
        {
            // Without the entry, OnNavigatedTo falls back to the default list. The query gives a
            // new URI, so the frame creates a fresh page instance that rebuilds the list.
            settings.Remove("CALC_LIST");
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }
    }
}
