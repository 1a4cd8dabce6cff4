/*
 * Works out an APR from a loan amount, extra costs, a yearly rate and a term, then shows the
 * payment figures and prepares an email text. Calculate reads the inputs, calls Util.calcLoan and
 * Util.tvmi, fills the result blocks and rebuilds myBodyText, which EmailButton_Click later sends
 * as the body. The amortization button reads the same inputs again and passes them to another page
 * in a query string.
 */
using Microsoft.Phone.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace FinancialCalculators.APRCalculator
{
    public partial class APRCalculator : PhoneApplicationPage
    {
        /// <summary>
        /// Email body from the last run of Calculate that got past parsing; it stays empty until
        /// then, and a failed parse or a zero term leaves the previous text in place.
        /// </summary>
        string myBodyText = "";
        double apr = 0;

        #region APRCalculator

        public APRCalculator()
        {
            InitializeComponent();

            // Results and the two follow-up buttons start fully transparent rather than collapsed,
            // so they keep their place in the layout until Calculate sets them back to 1.
            this.APR.Opacity = 0;
            this.MonthlyPayment.Opacity = 0;
            this.TotalPayment.Opacity = 0;
            this.TotalInterest.Opacity = 0;
            this.AmortizationButton.Opacity = 0;
            this.EmailButton.Opacity = 0;
        }

        #endregion

        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the digit keys, the period key and backspace reach the inputs.
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Reloads this page by navigating to its own Source with Reset=true appended as a
            // query.
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "APR Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }

        private void AmartizationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double loanAmount = double.Parse(Util.utlStrNum(LoanAmountInput.Text));
                double extraCost = double.Parse(Util.utlStrNum(ExtraCostInput.Text));
                double interestRate = double.Parse(Util.utlStrNum(InterestRateInput.Text));

                string years = Util.utlStrNum(YearsInput.Text);
                string months = Util.utlStrNum(MonthsInput.Text);
                // The term is counted in months, e.g. 2 years and 6 months give 2 * 12 + 6 = 30.
                int paymentPeriod = int.Parse(years) * 12 + int.Parse(months);

                if (paymentPeriod == 0) return;

                // The extra cost is folded into the loan amount, and the five trailing parameters
                // are sent empty.
                NavigationService.Navigate(new Uri(string.Format(
                                    "/AmortizationTable.xaml?loanAmount={0}&interestRate={1}&loanPeriod={2}&extraMonthly={3}&propertyTax={4}&insurance={5}&pmi={6}&propertyPrice={7}"
                                    , loanAmount + extraCost, interestRate, paymentPeriod, "", "", "", "",""), UriKind.Relative));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);

                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
            }
        }

        private void Calculate()
        {
            // The result blocks are shown before parsing, so after an alert they keep whatever
            // text an earlier run left.
            this.AmortizationButton.Opacity = 1;
            this.EmailButton.Opacity = 1;
            this.APR.Opacity = 1;
            this.MonthlyPayment.Opacity = 1;
            this.TotalPayment.Opacity = 1;
            this.TotalInterest.Opacity = 1;

            try
            {
                double loanAmount = double.Parse(Util.utlStrNum(LoanAmountInput.Text));
                double extraCost = double.Parse(Util.utlStrNum(ExtraCostInput.Text));
                double interestRate = double.Parse(Util.utlStrNum(InterestRateInput.Text));
                string years = Util.utlStrNum(YearsInput.Text);
                string months = Util.utlStrNum(MonthsInput.Text);
                int paymentPeriod = int.Parse(years) * 12 + int.Parse(months);

                // A zero-month term ends the run with no alert, leaving earlier results on screen.
                if(paymentPeriod == 0) return;

                // The extra cost enters only this first call; the payment below uses the bare loan
                // amount with the derived APR.
                double presentValue = Util.calcLoan((loanAmount + extraCost), interestRate, paymentPeriod);
                // The value from Util.tvmi is scaled by 12 and by 100, so 0.005 becomes 6, and
                // that figure is then passed to Util.calcLoan where interestRate was passed above.
                apr = Util.tvmi(loanAmount, -presentValue, 0, paymentPeriod) * 12 * 100;

                double payment = Util.calcLoan(loanAmount, apr, paymentPeriod);
                // Totals follow from the payment, e.g. 200 a month over 60 months gives 12000,
                // which on a 10000 loan is 2000 of interest.
                double total = payment * paymentPeriod;
                double totalInterest = total - loanAmount;

                APRResult.Text = string.Format("{0:0.####}%", apr);
                MonthlyPaymentResult.Text = string.Format("{0:C}", payment);
                TotalPaymentResult.Text = string.Format("{0:C}", total);
                TotalInterestResult.Text = string.Format("{0:C}", totalInterest);

                // The amounts are parsed again for currency formatting, while the rate and term
                // are copied as typed.
                myBodyText = "Loan Amount: " + string.Format("{0:C}", double.Parse(Util.utlStrNum(LoanAmountInput.Text))) + "\n";
                myBodyText = myBodyText + "Extra Cost: " + string.Format("{0:C}", double.Parse(Util.utlStrNum(ExtraCostInput.Text))) + "\n";
                myBodyText = myBodyText + "Interest Rate: " + InterestRateInput.Text + "% per year \n";
                string yearsTerm = YearsInput.Text;
                string monthsTerm = MonthsInput.Text;
                // Empty term boxes are written as 0, so the text reads, for example, 5 years 0
                // months.
                if("".Equals(yearsTerm)) yearsTerm = "0";
                if("".Equals(monthsTerm)) monthsTerm = "0";
                myBodyText = myBodyText + "Term: " + yearsTerm + " years " + monthsTerm + " months\n";
                myBodyText += "\nYou will pay: \n\n";
                myBodyText = myBodyText + "APR: " + APRResult.Text + "\n";
                myBodyText = myBodyText + "Monthly payment: " + MonthlyPaymentResult.Text + "\n";
                myBodyText = myBodyText + "Total payment: " + TotalPaymentResult.Text + "\n";
                myBodyText = myBodyText + "Total Interest: " + TotalInterestResult.Text + "\n";

            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);

                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
            }
        }
    }
}
