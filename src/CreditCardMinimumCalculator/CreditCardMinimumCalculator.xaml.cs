/*
 * Estimates how many months a credit card balance takes to clear when only the minimum is paid,
 * along with the total paid and the total interest. Two pickers are filled from lists of label
 * strings, and each handler maps a picker's SelectedIndex back to its label. Calculate simulates
 * the balance month by month, fills the result fields and stores the email body. Only after that
 * does it reveal the results. The amortization handler passes the balance, the rate and the raw
 * labels to another page through its query string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace FinancialCalculators.CreditCardMinimumCalculator
{
    public partial class CreditCardMinimumCalculator : PhoneApplicationPage
    {

        /// <summary>
        /// Holds the email body from the last Calculate run that finished its loop, and is empty
        /// before that.
        /// </summary>
        private string myBodyText = "";
        /// <summary>
        /// Calculate matches the two "interest + N%" labels by prefix and parses every other label
        /// as a number once its '%' is removed. Any new entry must follow one of these two shapes.
        /// </summary>
        List<ListItem> percentSource = new List<ListItem>();
        List<ListItem> amountSource = new List<ListItem>();

        // Constructor
        public CreditCardMinimumCalculator()
        {
            InitializeComponent();

            Note.Text = "Minimum payment is percentage of the balance or minimum amount, whichever is higher.";

            // lpkMinimumPercentage
            percentSource.Add(new ListItem() { item = "interest + 1% of balance" });
            percentSource.Add(new ListItem() { item = "interest + 2% of balance" });
            percentSource.Add(new ListItem() { item = "2.0%" });
            percentSource.Add(new ListItem() { item = "2.08%" });
            percentSource.Add(new ListItem() { item = "2.5%" });
            percentSource.Add(new ListItem() { item = "2.78%" });
            percentSource.Add(new ListItem() { item = "3.0%" });
            percentSource.Add(new ListItem() { item = "3.5%" });
            percentSource.Add(new ListItem() { item = "4.0%" });
            percentSource.Add(new ListItem() { item = "4.5%" });
            percentSource.Add(new ListItem() { item = "5.0%" });
            lpkMinimumPercentage.ItemsSource = percentSource;


            // lpkMinimumAmount
            amountSource = new List<ListItem>();
            // Calculate parses each label here with Double.Parse, so entries must be plain
            // numbers. The smallest entry, 10, is the lowest payment floor the simulation can use.
            amountSource.Add(new ListItem() { item = "10" });
            amountSource.Add(new ListItem() { item = "15" });
            amountSource.Add(new ListItem() { item = "20" });
            amountSource.Add(new ListItem() { item = "25" });
            amountSource.Add(new ListItem() { item = "30" });
            amountSource.Add(new ListItem() { item = "35" });
            amountSource.Add(new ListItem() { item = "40" });
            amountSource.Add(new ListItem() { item = "45" });
            amountSource.Add(new ListItem() { item = "50" });
            lpkMinimumAmount.ItemsSource = amountSource;

            // Result visibility
            EmailButton.Visibility = Visibility.Collapsed;
            // These stay hidden until a Calculate run completes.
            AmortizationButton.Visibility = Visibility.Collapsed;
            PayoffMonth.Visibility = Visibility.Collapsed;
            PayoffMonthResult.Visibility = Visibility.Collapsed;
            TotalInterest.Visibility = Visibility.Collapsed;
            TotalInterestResult.Visibility = Visibility.Collapsed;
            TotalPayment.Visibility = Visibility.Collapsed;
            TotalPaymentResult.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Marking the event handled blocks every key outside the listed codes.
        /// </summary>
        private void AmountInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Only decimal point, number 0~9 and backspace can be input.
            //8 backspace; 190 decimal point; 48-57 number 0-9; 65~90 letters
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Show Amortization View.
        /// </summary>
        private void AmortizationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double loanAmount = Double.Parse(Util.utlStrNum(CreditCardBalanceInput.Text));  // Balance.
                double interestRate = Double.Parse(Util.utlStrNum(AnnualInterestRateInput.Text));  //12 month rate of interest
                // An out-of-range SelectedIndex makes ElementAt throw, which reaches the catch
                // below and shows the alert.
                string minAmount = amountSource.ElementAt(lpkMinimumAmount.SelectedIndex).item;   // Minimum amount.
                string minPercent = percentSource.ElementAt(lpkMinimumPercentage.SelectedIndex).item; // Minimum Percentage.

                // Balance and rate go in as parsed numbers. The picker labels are inserted exactly
                // as shown, such as "interest + 1% of balance" or "2.5%".
                this.NavigationService.Navigate(new Uri(
                    string.Format("/CreditCardMinimumCalculator/CreditCardMinimumAmortization.xaml?loanAmount={0}&interestRate={1}&minPercent={2}&minAmount={3}", loanAmount, interestRate, minPercent, minAmount)
                    , UriKind.Relative));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Failed! ... \r\n" + ex);
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
            }
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "Credit Card Minimum Payment Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }
        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Navigates again to this page's own source URI with Reset=true appended.
            this.NavigationService.Navigate(new Uri(this.NavigationService.Source+"?Reset=true", UriKind.Relative));
        }

       


        /// <summary>
        /// Calculate the Credit Card Minimum Payment.
        /// </summary>
        private void Calculate()
        {
            try
            {
                double balance = Double.Parse(Util.utlStrNum(CreditCardBalanceInput.Text));  // Balance.
                double interestRate = Double.Parse(Util.utlStrNum(AnnualInterestRateInput.Text));  //12 month rate of interest
                string minAmount = amountSource.ElementAt(lpkMinimumAmount.SelectedIndex).item;   // Minimum amount.
                // This parsed amount is the floor that every monthly payment is raised to.
                double minA = Double.Parse(minAmount);  // Minimum amount.
                string minPercentString = percentSource.ElementAt(lpkMinimumPercentage.SelectedIndex).item; // Minimum Percentage.

                double minPayment = 0;
                double rest = balance;
                int month = 1;
                double totalPayment = 0;

                // Each pass is one month: a payment based on the remaining balance, interest of
                // rest × rate / 1200, and the difference paid as principal. For example, 1000 at
                // 12% with "2.0%" and a floor of 10 pays 20 against 10 interest, leaving 990.
                while (rest > 0)
                {
                    // Minimum Payment for one month.
                    if (minPercentString.StartsWith("interest + 1%"))
                    {
                        // The principal part here is always 1% of rest, which alone would only
                        // shrink the balance geometrically. The minimum-amount floor is what lets
                        // the balance reach zero.
                        minPayment = rest * interestRate / 12 / 100 + rest * 1 / 100;
                    }
                    else if (minPercentString.StartsWith("interest + 2%"))
                    {
                        minPayment = rest * interestRate / 12 / 100 + rest * 2 / 100;
                    }
                    else
                    {
                        // This reassigns minPercentString itself, so after the first month the
                        // label has lost its '%'. Repeating Replace is harmless, and the email
                        // later shows, for example, "2.0".
                        minPercentString = minPercentString.Replace("%", ""); //remove '%'
                        double minP = Double.Parse(Util.utlStrNum(minPercentString));  // Percentage.
                        minPayment = rest * minP / 100;
                    }

                    // If Minimum Payment < Minimum amount
                    if (minA > minPayment) minPayment = minA;


                    double interest = rest * interestRate / 100 / 12; //Interest per month.
                    // When this month's payment covers the balance plus interest, the else branch
                    // pays exactly rest + interest and stops. The last payment can therefore be
                    // smaller than the minimum.
                    if (rest + interest > minPayment)
                    {
                        double principle = minPayment - interest;
                        // A flat percentage at or below the monthly interest yields no principal.
                        // For example, 1000 at 30% with "2.0%" pays 20 against 25 interest.
                        // Returning here skips the result and visibility code, so any earlier
                        // results stay on screen.
                        if (principle <= 0)
                        {
                            MessageBox.Show("The minimum payment does not cover the interest, so the balance will never be paid off.", "Alert", MessageBoxButton.OK);
                            return;
                        }
                        rest = rest - principle;
                        totalPayment += minPayment;
                    }
                    else
                    {
                        totalPayment += rest + interest;
                        rest = 0;
                        break;
                    }

                    // Advances only after a full payment, so the final partial month is counted
                    // once in the reported figure.
                    month++;
                }

                // Each unit of the original balance is repaid exactly once as principal, so
                // everything else paid is interest.
                double totalInterest = totalPayment - balance;
                PayoffMonthResult.Text = "" + month;
                TotalInterestResult.Text = string.Format("{0:C}", totalInterest);
                TotalPaymentResult.Text = string.Format("{0:C}", totalPayment);

                myBodyText = "Credit Card Balance: " + string.Format("{0:C}", balance) + "\n";
                myBodyText = myBodyText + "Interest Rate: " + AnnualInterestRateInput.Text + "%\n";
                myBodyText = myBodyText + "Minimum Percentage(%): " + minPercentString + "\n";
                myBodyText = myBodyText + "Minimum Amount: " + string.Format("{0:C}", minA) + "\n";
                myBodyText += "\nCredit Card Minimum Payment: \n\n";
                myBodyText = myBodyText + "Pay off months: " + month + "\n";
                myBodyText = myBodyText + "Total Interest: " + TotalInterestResult.Text + "\n";
                myBodyText = myBodyText + "Total Payment: " + TotalPaymentResult.Text + "\n";
            }
            catch (Exception e)
            {
                // Catches bad balance or rate text, a non-numeric label and an out-of-range picker
                // index. Returning keeps the results hidden, or at their earlier values.
                Debug.WriteLine("Failed! ... \r\n" + e);
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                return;
            }


            //Visibility.
            EmailButton.Visibility = Visibility.Visible;
            // Reached only after a completed simulation, so results never appear for inputs that
            // failed to parse or could not be paid off.
            AmortizationButton.Visibility = Visibility.Visible;
            PayoffMonth.Visibility = Visibility.Visible;
            PayoffMonthResult.Visibility = Visibility.Visible;
            TotalInterest.Visibility = Visibility.Visible;
            TotalInterestResult.Visibility = Visibility.Visible;
            TotalPayment.Visibility = Visibility.Visible;
            TotalPaymentResult.Visibility = Visibility.Visible;
        }
    }

}
