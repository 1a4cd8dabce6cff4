/*
 * A phone page with two calculators, one for an auto purchase loan and one for an auto lease. Each
 * has a button handler that parses its input boxes, computes the figures, writes them to result
 * text blocks as currency, and builds an email body that it keeps in a field. Result labels and
 * email buttons start at zero opacity and become visible when a calculation runs. Each reset hides
 * the labels again. The purchase side reads a "TAX_DEDUCTION" value from application settings on
 * every run to pick between two tax formulas.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Diagnostics;

namespace FinancialCalculators.AutoLoanCalculator
{
    public partial class AutoLoanCalculator : PhoneApplicationPage
    {

        /// <summary>
        /// Email body for the purchase results. Only a Calculate run that parses every field and
        /// has a nonzero term sets it, so it is empty until then. EmailButton_Click sends whatever
        /// it holds.
        /// </summary>
        private String myBodyText = "";
        /// <summary>
        /// Email body for the lease results, set the same way by LeaseCalcuButton_Click and sent by
        /// LeaseEmailButton_Click.
        /// </summary>
        private String myLeaseBodyText = "";
        /// <summary>
        /// The application-wide persisted settings store. Calculate reads "TAX_DEDUCTION" from it
        /// on each run, so a changed value applies at the next calculation.
        /// </summary>
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public AutoLoanCalculator()
        {
            // Must run before the opacity lines, because the named elements used below are created
            // and assigned by InitializeComponent.
            InitializeComponent();
            // Zero opacity hides the labels and buttons but keeps their layout space, so setting
            // opacity to 1 later shows them without moving the rest of the page.
            MonthlyPayment.Opacity = 0;
            SalesTax.Opacity = 0;
            AmountFinanced.Opacity = 0;
            TotalInterest.Opacity = 0;
            TotalPayment.Opacity = 0;
            EmailButton.Opacity = 0;

            LeasePrice.Opacity = 0;
            MonthlyDepreciationFee.Opacity = 0;
            MonthlyLeaseFee.Opacity = 0;
            MonthlyPaymentNoTax.Opacity = 0;
            MonthlyTax.Opacity = 0;
            TotalMonthlyPayment.Opacity = 0;
            LeaseEmailButton.Opacity = 0;

            LeasePriceResult.Opacity = 0;
            MonthlyDepreciationFeeResult.Opacity = 0;
            MonthlyLeaseFeeResult.Opacity = 0;
            MonthlyPaymentNoTaxResult.Opacity = 0;
            MonthlyTaxResult.Opacity = 0;
            TotalMonthlyPaymentResult.Opacity = 0;
            LeaseEmailButton.Opacity = 0;
        }

        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Lets only the digit keys 48 to 57, key 190 and backspace (8) reach the text box. Every
            // other key is marked handled and swallowed.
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
            VehiclePriceInput.Text = "";
            NonTaxableFeesInput.Text = "";
            TaxableFeesInput.Text = "";
            SalesTaxInput.Text = "";
            DownPaymentInput.Text = "";
            TradeInValueInput.Text = "";
            AmountOwedOnTradeInInput.Text = "";
            InterestRateInput.Text = "";
            LoanTermInput.Text = "";

            MonthlyPaymentResult.Text = "";
            SalesTaxResult.Text = "";
            AmountFinancedResult.Text = "";
            TotalInterestResult.Text = "";
            TotalPaymentResult.Text = "";

            MonthlyPayment.Opacity = 0;
            SalesTax.Opacity = 0;
            AmountFinanced.Opacity = 0; ;
            TotalInterest.Opacity = 0;
            TotalPayment.Opacity = 0;
        }

        #region Purchase Calculator

        /// <summary>
        /// Computes the purchase figures from the nine input boxes. The amount financed is the
        /// taxed cost plus non-taxable fees, minus the down payment, plus the amount owed on the
        /// trade-in. The monthly payment comes from Util.calcLoan unless the rate is zero. Totals
        /// derive from that payment.
        /// </summary>
        private void Calculate()
        {
            // Labels are shown before any parsing, so they stay visible even when parsing fails or
            // the term is zero. They then show the previous results or empty text.
            MonthlyPayment.Opacity = 1;
            SalesTax.Opacity = 1;
            AmountFinanced.Opacity = 1;
            TotalInterest.Opacity = 1;
            TotalPayment.Opacity = 1;
            EmailButton.Opacity = 1;

            // Defaults to "YES" when the key is missing or null. Any stored value other than
            // exactly "NO" (case-sensitive) takes the default branch, where the trade-in reduces
            // the taxed amount.
            String deducted = "YES";
            if (settings.Contains("TAX_DEDUCTION") && settings["TAX_DEDUCTION"] != null)
            {
                deducted = (String)settings["TAX_DEDUCTION"];
            }

            // Any parse exception in this block skips all later assignments, so results and
            // myBodyText keep their previous values.
            try
            {
                // Get values from the input fields
                double vehiclePrice = double.Parse(Util.utlStrNum(VehiclePriceInput.Text));
                // Each box goes through Util.utlStrNum before double.Parse. Text that still is not
                // a number makes Parse throw into the catch below.
                double nonTaxableFees = double.Parse(Util.utlStrNum(NonTaxableFeesInput.Text));
                double taxableFees = double.Parse(Util.utlStrNum(TaxableFeesInput.Text));
                double salesTaxRate = double.Parse(Util.utlStrNum(SalesTaxInput.Text));
                double paymentDown = double.Parse(Util.utlStrNum(DownPaymentInput.Text));
                double tradeInValue = double.Parse(Util.utlStrNum(TradeInValueInput.Text));
                double amountOwed = double.Parse(Util.utlStrNum(AmountOwedOnTradeInInput.Text));
                double interestRate = double.Parse(Util.utlStrNum(InterestRateInput.Text));
                String sMonths = Util.utlStrNum(LoanTermInput.Text);
                // The term must be a whole number. A value such as "36.5" makes int.Parse throw,
                // as does one too large for int.
                int months = int.Parse(sMonths);

                // Returns before the division by months further down. No result text or email body
                // is changed.
                if (months == 0)
                    return;

                // First calculate the principle
                double principle = (vehiclePrice - tradeInValue + taxableFees) * (1 + salesTaxRate / 100.00) + nonTaxableFees - paymentDown + amountOwed;

                // This is why if you sell a car, you may avoid paying the sales tax on that portion of the cash value. 
                if (deducted.Equals("NO"))
                    principle = (vehiclePrice + taxableFees) * (1 + salesTaxRate / 100.00) + nonTaxableFees - paymentDown - tradeInValue + amountOwed;

                // Then calculate the monthly payment
                double monthlyPayment = Util.calcLoan(principle, interestRate, months);

                // A zero rate replaces the Util.calcLoan result with a plain split of the
                // principal. For example, 16040 over 48 months gives about 334.17 per month.
                if (interestRate == 0)
                    monthlyPayment = principle / months;

                // Update the loan calculator results
                double totalPayment = monthlyPayment * months;
                // Uses the unrounded monthly payment. Rounding happens only when the values are
                // formatted for display.
                double totalInterest = totalPayment - principle;

                // Example with price 20000, trade-in 5000, taxable fees 500 and 8% tax. The taxed
                // base is 15500, so the tax is 1240 and the amount financed, with 300 non-taxable
                // fees, 2000 down and 1000 owed, is 16040. With "NO" the base is 20500, the tax is
                // 1640 and the amount financed is 16440.
                double calSalesTax = ((vehiclePrice - tradeInValue + taxableFees) * salesTaxRate) / 100.00;

                // This is why if you sell a car, you may avoid paying the sales tax on that portion of the cash value
                if (deducted.Equals("NO"))
                    calSalesTax = ((vehiclePrice + taxableFees) * salesTaxRate) / 100.00;

                // "{0:C}" formats with the current culture's currency symbol and decimal places.
                MonthlyPaymentResult.Text = string.Format("{0:C}", monthlyPayment);
                SalesTaxResult.Text = string.Format("{0:C}", calSalesTax);
                AmountFinancedResult.Text = string.Format("{0:C}", principle);
                TotalInterestResult.Text = string.Format("{0:C}", totalInterest);
                // principle + totalInterest equals totalPayment, apart from floating-point
                // rounding.
                TotalPaymentResult.Text = string.Format("{0:C}", principle + totalInterest);

                // Generate email text
                myBodyText = "Vehicle Price: " + string.Format("{0:C}", vehiclePrice) + "\n";
                // The tax rate and interest rate are copied as the user typed them, not as parsed
                // numbers.
                myBodyText += "Sales Tax: " + SalesTaxInput.Text + "%\n";
                myBodyText += "Fees (taxable): " + string.Format("{0:C}", taxableFees) + "\n";
                myBodyText += "Fees (non-taxable): " + string.Format("{0:C}", nonTaxableFees) + "\n";
                myBodyText += "Down Payment: " + string.Format("{0:C}", paymentDown) + "\n";
                myBodyText += "Trade-in Value: " + string.Format("{0:C}", tradeInValue) + "\n";
                myBodyText += "Amount Owed on Trade-in: " + string.Format("{0:C}", amountOwed) + "\n";
                myBodyText += "Interest Rate: " + InterestRateInput.Text + "% per year \n";
                myBodyText += "Loan Term: " + LoanTermInput.Text + " months\n";
                // result
                myBodyText += "\nYou will pay: \n\n";

                // Results are read back from the text blocks, so the email shows exactly what is
                // on screen.
                myBodyText += "Monthly payment: " + MonthlyPaymentResult.Text + "\n";
                myBodyText += "Sales Tax: " + SalesTaxResult.Text + "\n";
                myBodyText += "Amount Financed: " + AmountFinancedResult.Text + "\n";
                myBodyText += "Total Interest: " + TotalInterestResult.Text + "\n";
                myBodyText += "Total Payment: " + TotalPaymentResult.Text + "\n";
            }
            catch (Exception ex)
            {
                // The full exception goes only to the debug output. The user sees a generic alert.
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
            }
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            // EmailComposeTask opens the phone's compose screen with subject and body filled in.
            // The user still chooses the recipient and sends.
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "Auto Loan Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }

        private void TaxBreakButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the page at this relative path. Because Calculate rereads "TAX_DEDUCTION" on
            // every run, any value stored there takes effect at the next calculation.
            NavigationService.Navigate(new Uri("/AutoLoanCalculator/AutoLoanSetting.xaml", UriKind.Relative));
        }

        #endregion


        #region Auto Lease Calculator

        /// <summary>
        /// Lease counterpart of Calculate. It shows the lease labels and results, parses eight
        /// boxes, computes a depreciation fee and a finance fee per month, adds tax on their sum,
        /// and builds myLeaseBodyText.
        /// </summary>
        private void LeaseCalcuButton_Click(object sender, RoutedEventArgs e)
        {
            LeasePrice.Opacity = 1;
            MonthlyDepreciationFee.Opacity = 1;
            MonthlyLeaseFee.Opacity = 1;
            MonthlyPaymentNoTax.Opacity = 1;
            MonthlyTax.Opacity = 1;
            TotalMonthlyPayment.Opacity = 1;
            LeaseEmailButton.Opacity = 1;

            LeasePriceResult.Opacity = 1;
            MonthlyDepreciationFeeResult.Opacity = 1;
            MonthlyLeaseFeeResult.Opacity = 1;
            MonthlyPaymentNoTaxResult.Opacity = 1;
            MonthlyTaxResult.Opacity = 1;
            TotalMonthlyPaymentResult.Opacity = 1;
            LeaseEmailButton.Opacity = 1;

            try
            {
                // Get values from the input fields
                double vehicleFinalPrice = double.Parse(Util.utlStrNum(VehicleFinalPriceInput.Text));
                double leaseSalesTaxRate = double.Parse(Util.utlStrNum(LeaseSalesTaxInput.Text));
                double leaseDownPayment= double.Parse(Util.utlStrNum(LeaseDownPaymentInput.Text));
                double leaseTradeInValue = double.Parse(Util.utlStrNum(LeaseTradeInValueInput.Text));
                double leaseAmountOwed = double.Parse(Util.utlStrNum(LeaseAmountOwedOnTradeInInput.Text));
                double leaseResidualValue = double.Parse(Util.utlStrNum(LeaseResidualValueInput.Text));
                double leaseInterestRate = double.Parse(Util.utlStrNum(LeaseInterestRateInput.Text));
                String sLeaseLoanTerm = Util.utlStrNum(LeaseLoanTermInput.Text);
                // Same whole-number rule as the purchase term: a fractional or oversized value
                // throws into the catch.
                int leaseLoanTerm = int.Parse(sLeaseLoanTerm);

                // Guards the division by the term in the depreciation fee. Earlier results and
                // myLeaseBodyText stay unchanged.
                if (leaseLoanTerm == 0)
                    return;

                double leasePrice = vehicleFinalPrice - leaseDownPayment - leaseTradeInValue + leaseAmountOwed;
                double depreciationFee = (leasePrice - leaseResidualValue) / leaseLoanTerm;
                double moneyFactor = leaseInterestRate / 2400;
                double leaseFee = (leasePrice + leaseResidualValue) * moneyFactor;
                double monthlyPaymentNoTax = depreciationFee + leaseFee;
                double monthlyTax = monthlyPaymentNoTax * (leaseSalesTaxRate / 100);
                double totalMonthlyPayment = monthlyPaymentNoTax + monthlyTax;

                // Update the lease payment calculator results
                LeasePriceResult.Text = string.Format("{0:C}", leasePrice);
                // Example with final price 30000, 3000 down and 2000 trade-in: the lease price is
                // 25000. With residual 15000 over 36 months, depreciation is about 277.78. A 6%
                // rate gives money factor 0.0025 and a lease fee of 100, for about 377.78 before
                // tax. At 7% tax that adds 26.44, about 404.22 in total.
                MonthlyDepreciationFeeResult.Text = string.Format("{0:C}", depreciationFee);
                MonthlyLeaseFeeResult.Text = string.Format("{0:C}", leaseFee);
                MonthlyPaymentNoTaxResult.Text = string.Format("{0:C}", monthlyPaymentNoTax);
                MonthlyTaxResult.Text = string.Format("{0:C}", monthlyTax);
                TotalMonthlyPaymentResult.Text = string.Format("{0:C}", totalMonthlyPayment);

                // Generate email text
                myLeaseBodyText = "Vehicle Final Price: " + string.Format("{0:C}", vehicleFinalPrice) + "\n";
                myLeaseBodyText += "Sales Tax: " + LeaseSalesTaxInput.Text + "%\n";
                myLeaseBodyText += "Down Payment: " + string.Format("{0:C}", leaseDownPayment) + "\n";
                myLeaseBodyText += "Trade-in Value: " + string.Format("{0:C}", leaseTradeInValue) + "\n";
                myLeaseBodyText += "Amount Owed on Trade-in: " + string.Format("{0:C}", leaseAmountOwed) + "\n";
                myLeaseBodyText += "Interest Rate (APR): " + LeaseInterestRateInput.Text + "% per year \n";
                // Uses the term string after Util.utlStrNum, unlike the purchase body, which
                // copies LoanTermInput.Text directly.
                myLeaseBodyText += "Lease Term: " + sLeaseLoanTerm + " months\n";
                myLeaseBodyText += "Car Value at End of Lease: " + string.Format("{0:C}", leaseResidualValue) + "\n";
                // result
                myLeaseBodyText += "\nYou will pay: \n\n";

                // Results are taken from the text blocks just set, so the email matches the
                // screen.
                myLeaseBodyText += "Lease Amount: " + LeasePriceResult.Text + "\n";
                myLeaseBodyText += "Depreciation Fee: " + MonthlyDepreciationFeeResult.Text + "\n";
                myLeaseBodyText += "Lease Fee: " + MonthlyLeaseFeeResult.Text + "\n";
                myLeaseBodyText += "Monthly Payment (exclude tax): " + MonthlyPaymentNoTaxResult.Text + "\n";
                myLeaseBodyText += "Monthly Tax: " + MonthlyTaxResult.Text + "\n";
                myLeaseBodyText += "Total Monthly Payment: " + TotalMonthlyPaymentResult.Text + "\n";

            }
            catch (Exception ex)
            {
                // As in Calculate, details go only to debug output, and nothing computed so far in
                // this run is shown.
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
            }
        }

        private void LeaseResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears every lease input and result text, then hides the lease labels and the lease
            // email button.
            VehicleFinalPriceInput.Text = "";
            LeaseSalesTaxInput.Text = "";
            LeaseDownPaymentInput.Text = "";
            LeaseTradeInValueInput.Text = "";
            LeaseAmountOwedOnTradeInInput.Text = "";
            LeaseInterestRateInput.Text = "";
            LeaseResidualValueInput.Text = "";
            LeaseLoanTermInput.Text = "";

            LeasePriceResult.Text = "";
            MonthlyDepreciationFeeResult.Text = "";
            MonthlyLeaseFeeResult.Text = "";
            MonthlyPaymentNoTaxResult.Text = "";
            MonthlyTaxResult.Text = "";
            TotalMonthlyPaymentResult.Text = "";

            LeaseEmailButton.Opacity = 0;

            LeasePrice.Opacity = 0;
            MonthlyDepreciationFee.Opacity = 0;
            MonthlyLeaseFee.Opacity = 0;
            MonthlyPaymentNoTax.Opacity = 0;
            MonthlyTax.Opacity = 0;
            TotalMonthlyPayment.Opacity = 0;
        }

        private void LeaseEmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the last successful lease body, or an empty body if no lease calculation has
            // completed yet.
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "Auto Lease Calculation from Financial Calculators";
            emailComposeTask.Body = myLeaseBodyText;
            emailComposeTask.Show();
        }

        #endregion


    }
}
