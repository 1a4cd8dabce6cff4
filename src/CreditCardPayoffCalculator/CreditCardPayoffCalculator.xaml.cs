using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Advertising.Mobile.UI;

namespace FinancialCalculators.CreditCardPayoffCalculator
{
    public partial class CreditCardPayoffCalculator : PhoneApplicationPage
    {
        string myBodyText = "";

        public CreditCardPayoffCalculator()
        {
            InitializeComponent();
            // Email is hidden until a calculation succeeds, so the body text is never sent empty.
            EmailButton.IsEnabled = false;
            EmailButton.Opacity = 0.0;
        }


        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Key codes 48–57 are the digits, 190 is the period and 8 is backspace. Everything else
            // is rejected.
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                // only number, decimal point or backspace
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "Credit Card Payoff Calculation from Financial Calculators";

            emailComposeTask.Body = myBodyText;

            emailComposeTask.Show();
        }

        /// <summary>
        /// ResetButton_Click: clear all the inputs and results
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            CreditCardBalanceInput.Text = "";
            CreditInterestRateInput.Text = "";
            PaymentPerMonthInput.Text = "";
            DebtFreeMonthsInput.Text = "";
            Result.Text = "";
            EmailButton.IsEnabled = false;
            EmailButton.Opacity = 0.0;

        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {


            Calculate();

        }

        /// <summary>
        /// Parse inputs for computing, will display error msg if the inputs can't be parsed into double    
        /// </summary> 
        private void Calculate()
        {
            try
            {
                //Parse inputs for computing
                Double creditCardBalance = Double.Parse(Util.utlStrNum(CreditCardBalanceInput.Text));
                Double creditInterestRate = Double.Parse(Util.utlStrNum(CreditInterestRateInput.Text));
                String displayStr = "";

                // The monthly payment takes priority. The desired months are used only when no
                // payment is entered, and the two KeyDown handlers clear each other so only one is
                // filled.
                if (PaymentPerMonthInput.Text != null && !"".Equals(PaymentPerMonthInput.Text))
                {
                    Double paymentPerMonth = Double.Parse(Util.utlStrNum(PaymentPerMonthInput.Text));
                    double months = calcPayoff(creditCardBalance, creditInterestRate, paymentPerMonth);
                    displayStr = "It will take you " + String.Format("{0:0.#}", months) + " months to pay off your credit card.";

                    //in case the monthly payment is not enough to offset the accumulated interest
                    if (Double.IsInfinity(months) || Double.IsNaN(months))
                    {
                        displayStr = "Your payments are not enough to cover the accumulated interest. Try increasing the payments.";
                    }
                }
                else
                {
                    // Desired months must be a whole number. Input such as "12.5" is rejected as
                    // invalid.
                    int desiredMonths = int.Parse(Util.utlStrNum(DebtFreeMonthsInput.Text));
                    double loan = Util.calcLoan(creditCardBalance, creditInterestRate, desiredMonths);
                    displayStr = "It will take you " + String.Format("{0:C}", loan) + " every month to pay off your credit card.";

                }

                Result.Text = displayStr;
                myBodyText = "Loan Amount: " + String.Format("{0:C}", creditCardBalance) + "\n";
                myBodyText = myBodyText + "Credit Card Interest Rate: " + Util.utlStrNum(CreditInterestRateInput.Text) + "% per year \n";

                if (PaymentPerMonthInput.Text != null && !"".Equals(PaymentPerMonthInput.Text))
                {
                    // The payment is parsed again here only to build the e-mail text.
                    Double paymentPerMonth = Double.Parse(Util.utlStrNum(PaymentPerMonthInput.Text));
                    myBodyText = myBodyText + "Payment per Month: " + String.Format("{0:C}", paymentPerMonth) + "\n\n";
                }
                else
                {
                    myBodyText = myBodyText + "Desired months until debt free: " + DebtFreeMonthsInput.Text + "\n\n";
                }
                myBodyText = myBodyText + displayStr + "\n";

                //Can email when there is results
                EmailButton.IsEnabled = true;
                EmailButton.Opacity = 1.0;

            }

            catch (Exception ex)
            {
                // This alert covers any parse failure, including a blank balance or rate.
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
            }

        }

        /// <summary>
        /// Compute the months until debt free
        /// </summary>
        /// <param name="amount">Amount owned</param> 
        /// <param name="interest">Interest rate</param>
        /// <param name="monthly">Monthly payment</param>
        /// <returns>Months until debt free</returns>
        public static Double calcPayoff(Double amount, Double interest, Double monthly)
        {
            // Converts an annual percentage to a monthly fraction. For example, 18 gives 0.015.
            Double monthlyRate = interest / 100 / 12;

            // Months n = -ln(1 - r·B/P) / ln(1 + r). For B=1000, r=0.015 and P=50, this is
            // -ln(0.7)/ln(1.015) ≈ 23.96. A zero rate takes the plain B/P months.
            if (monthlyRate == 0) return amount / monthly;
            return -Math.Log(1 - (monthlyRate * amount) / monthly) / Math.Log(1 + monthlyRate);
        }

        /// <summary>
        /// Validate the input, clear the monthlypayment result if a desired month number is entered
        /// </summary>
        private void DebtFreeMonthsInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                // only number, decimal point or backspace
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            // Typing in the months field clears the payment, so Calculate takes the months branch.
            // The clear happens even for a rejected key.
            PaymentPerMonthInput.Text = "";
        }

        /// <summary>
        /// Validate the input, clear the desired months result if a monthly payment is entered
        /// </summary>
        private void PaymentPerMonthInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                // only number, decimal point or backspace
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

            // Typing here clears the months field, keeping only one of the two inputs filled.
            DebtFreeMonthsInput.Text = "";
        }



    }

}
