/*
 * Works out a tip from the bill, tax percentage, tip percentage and head count, and shows the
 * totals and each person's share. It also keeps a text summary that the e-mail button sends. Every
 * input edit, plus or minus tap and arrival on the page goes through Calculate. Calculate reads
 * all the boxes and the stored TIP_TAX setting, then rewrites every result field and the summary
 * together. The result fields start hidden and first appear on a Calculate call.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Diagnostics;
using System.Windows.Input;

namespace FinancialCalculators.TipCalculator
{
    public partial class TipCalculator : PhoneApplicationPage
    {
        /// <summary>
        /// Mail body for EmailButton_Click. Only a Calculate run that gets past parsing replaces
        /// it, so after a failed parse it still holds the last good result.
        /// </summary>
        private string myBodyText = "";
        /// <summary>
        /// Calculate reads TIP_TAX from this store on every run, so a value saved on the settings
        /// page applies on the next calculation.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        // Constructor
        public TipCalculator()
        {
            InitializeComponent();

            // hide the results
            TotalTipAmount.Visibility = Visibility.Collapsed;
            TotalCheck.Visibility = Visibility.Collapsed;
            EachPay.Visibility = Visibility.Collapsed;
            EachTipAmount.Visibility = Visibility.Collapsed;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // The appended query gives a URI different from the current one, so the frame opens a
            // new instance of this page with every input at its initial value.
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        private void AmountInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only key code 190, backspace (8) and codes 48 through 57 reach the text box. Any
            // other key is marked handled, so the box ignores it.
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
                e.Handled = false;
            else
                e.Handled = true;
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/TipCalculator/TipSetting.xaml", UriKind.Relative));
        }

        private void TipPercentMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // An empty box counts as 0, and a whole or decimal number steps by 1. The result is
            // floored at 0, so the tip percentage never goes negative.
            double number = double.Parse(Util.utlStrNum(TipPercentInput.Text));
            number--;
            if (!(number > 0))
                number = 0;
            TipPercentInput.Text = "" + number;
            Calculate();
        }

        private void TipPercentAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double number = double.Parse(Util.utlStrNum(TipPercentInput.Text));
            number++;
            TipPercentInput.Text = "" + number;
            Calculate();
        }

        private void SplitMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double number = double.Parse(Util.utlStrNum(SplitInput.Text));
            number--;
            // Floored at 1, so the divisions by split in Calculate always have at least one
            // person.
            if (number < 1)
                number = 1;
            SplitInput.Text = "" + number;
            Calculate();
        }

        private void SplitAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double number = double.Parse(Util.utlStrNum(SplitInput.Text));
            number++;
            SplitInput.Text = "" + number;
            Calculate();
        }

        private void BillInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            Calculate();
        }

        private void TaxInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            Calculate();
        }

        private void Calculate()
        {
            // show the results
            TotalTipAmount.Visibility = Visibility.Visible;
            TotalCheck.Visibility = Visibility.Visible;
            EachPay.Visibility = Visibility.Visible;
            EachTipAmount.Visibility = Visibility.Visible;

            // An empty bill ends the run before parsing, which leaves the result texts and the
            // mail body unchanged.
            if (BillInput.Text.Equals(""))
            {
                return;
            }
            string taxInputText = TaxInput.Text;
            // An empty tax box counts as 0 percent, so a bill can be calculated on its own.
            if (taxInputText == null || taxInputText.Equals(""))
                taxInputText = "0";
            // whether tax should be added to meals for tip
            bool TIP_TAX = false;
            // A missing or null TIP_TAX entry or a stored "NO" tips on the pre-tax bill. Any other
            // string tips on the taxed bill.
            if (settings.Contains("TIP_TAX") && settings["TIP_TAX"] != null)
            {
                if ("NO".Equals((string)settings["TIP_TAX"]))
                {
                    TIP_TAX = false;
                }
                else
                {
                    TIP_TAX = true;                    
                }
            }

            try
            {
                // If any of these parses throws, every output below is skipped and control jumps
                // to the catch.
                double bill = double.Parse(Util.utlStrNum(BillInput.Text));
                double tax = double.Parse(Util.utlStrNum(taxInputText));
                double tipPercent = double.Parse(Util.utlStrNum(TipPercentInput.Text));
                double split = double.Parse(Util.utlStrNum(SplitInput.Text));

                // calculate the total tip amount
                double totalTipAmount = bill * (1 + tax / 100) * (tipPercent / 100);
                // Example with bill 100, tax 8 and tip 15: tipping on tax gives 100 × 1.08 × 0.15
                // = 16.20, and without it 100 × 0.15 = 15.
                if (!TIP_TAX)
                {
                    totalTipAmount = bill * (tipPercent / 100);
                }

                // calculate each tip amount
                double eachTipAmount = totalTipAmount / split;

                // calculate the total check
                double totalCheck = bill * (1 + tax / 100) + totalTipAmount;

                // calculate each pay
                double eachPay = totalCheck / split;

                // calculate the roundup result
                double roundupEachPay = Math.Ceiling(eachPay);
                // Each share is raised to the next whole unit and the tip percentage is worked
                // back from it. Example with bill 100, tax 8, tip 15, split 2, tax not tipped: the
                // check is 123, each pays 61.50, rounded to 62, and (124 − 108) / 100 gives 16%.
                double totalBill = bill * (1 + tax / 100);
                double roundupTipPercentage = 100 * ((roundupEachPay * split - totalBill) / totalBill);
                // The extra is divided by the base the tip was applied to. With tax tipped, the
                // same example gives each 62.10, rounded to 63, and (126 − 108) / 108 ≈ 16.67%.
                if (!TIP_TAX)
                {
                    roundupTipPercentage = 100 * ((roundupEachPay * split - totalBill) / bill);
                }
                string roundupResultString = "Round each payment up: each pay " + string.Format("{0:C}", roundupEachPay) + "; Tip percentage is " + string.Format("{0:0.##}", roundupTipPercentage) + "%";


                TotalTipAmountResult.Text = string.Format("{0:C}", totalTipAmount);
                TotalCheckResult.Text = string.Format("{0:C}", totalCheck);
                EachTipAmountResult.Text = string.Format("{0:C}", eachTipAmount);
                EachPayResult.Text = string.Format("{0:C}", eachPay);
                RoundupResult.Text = roundupResultString;


                // The summary reuses the result texts just written, so after a successful run it
                // matches the screen.
                myBodyText = "Bill Amount: " + string.Format("{0:C}", bill) + "\n";
                myBodyText += "Sales Tax: " + Util.utlStrNum(TaxInput.Text) + "%\n";
                myBodyText += "Tip percentage: " + TipPercentInput.Text + "%\n";
                myBodyText += "Split: " + SplitInput.Text + "\n";
                myBodyText += "\nCalculation Result: \n\n";
                myBodyText += "Total Tip Amount: " + TotalTipAmountResult.Text + "\n";
                myBodyText += "Total Check: " + TotalCheckResult.Text + "\n";
                myBodyText += "Each Tip Amount: " + EachTipAmountResult.Text + "\n";
                myBodyText += "Each Pay: " + EachPayResult.Text + "\n";
                myBodyText += RoundupResult.Text + "\n";

            }
            catch (Exception er)
            {
                Debug.WriteLine("Failed! ... \r\n" + er.ToString());
                // An exception from parsing or formatting shows an alert. Fields not yet written
                // in this run keep their earlier values.
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
            }
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = "Tip Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Recalculating on arrival applies a TIP_TAX value changed on the settings page. With
            // an empty bill the call is skipped, so a new page keeps its results hidden.
            if (!BillInput.Text.Equals(""))
            {
                Calculate();
            }
        }
        
    }
}
