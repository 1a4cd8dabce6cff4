/*
 * Code-behind for a phone page that turns loan inputs (amount, yearly rate, years and months) into
 * a monthly payment, totals, interest and a mortgage constant. In Advanced mode it can also add
 * property tax, insurance and PMI. The text of ModeButton acts as the mode flag. "Advanced" means
 * the extra inputs are hidden, and Calculate and the amortization handler then ignore them.
 * Calculate fills the result labels and builds myBodyText, which EmailButton_Click later sends.
 * Results, Email and Amortization stay collapsed until one Calculate run gets through without an
 * exception.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Diagnostics;
using System.Windows.Input;


namespace FinancialCalculators.LoanCalculator
{
    public partial class LoanCalculator : PhoneApplicationPage
    {
        /// <summary>
        /// Email text written by Calculate and read only by EmailButton_Click; the Email button
        /// stays collapsed until Calculate has finished, so it is not sent before it is filled.
        /// </summary>
        private string myBodyText = "";


        // Constructor
        public LoanCalculator()
        {
            InitializeComponent();
            

            // Starts with the advanced inputs and every result row hidden. ModeButton_Click shows
            // the inputs, and Calculate shows the results.
            this.PropertyTax.Visibility = Visibility.Collapsed;
            this.PropertyTaxInput.Visibility = Visibility.Collapsed;
            this.PropertyTaxPerYear.Visibility = Visibility.Collapsed;
            this.Insurance.Visibility = Visibility.Collapsed;
            this.InsuranceInput.Visibility = Visibility.Collapsed;
            this.InsurancePerYear.Visibility = Visibility.Collapsed;
            this.PMI.Visibility = Visibility.Collapsed;
            this.PMIInput.Visibility = Visibility.Collapsed;
            this.PMIPerYear.Visibility = Visibility.Collapsed;
            this.PropertyPrice.Visibility = Visibility.Collapsed;
            this.PropertyPriceInput.Visibility = Visibility.Collapsed;
            this.EmailButton.Visibility = Visibility.Collapsed;
            this.AmortizationButton.Visibility = Visibility.Collapsed;
            this.FirstMonths.Visibility = Visibility.Collapsed;
            this.FirstMonthsResult.Visibility = Visibility.Collapsed;
            this.MonthlyPMI.Visibility = Visibility.Collapsed;
            this.MonthlyPMIResult.Visibility = Visibility.Collapsed;
            this.AfterMonthsResult.Visibility = Visibility.Collapsed;
            this.MonthlyPayment.Visibility = Visibility.Collapsed;
            this.MonthlyPaymentResult.Visibility = Visibility.Collapsed;
            this.TotalPayment.Visibility = Visibility.Collapsed;
            this.TotalPaymentResult.Visibility = Visibility.Collapsed;
            this.TotalInterest.Visibility = Visibility.Collapsed;
            this.TotalInterestResult.Visibility = Visibility.Collapsed;
            this.AnnualPayment.Visibility = Visibility.Collapsed;
            this.AnnualPaymentResult.Visibility = Visibility.Collapsed;
            this.MortgageConstant.Visibility = Visibility.Collapsed;
            this.MortgageConstantResult.Visibility = Visibility.Collapsed;
            this.AdditionalPaymentTitle.Visibility = Visibility.Collapsed;
            this.InterestSaving.Visibility = Visibility.Collapsed;
            this.InterestSavingResult.Visibility = Visibility.Collapsed;
            this.PayoffEarlierBy.Visibility = Visibility.Collapsed;
            this.PayoffEarlierByResult.Visibility = Visibility.Collapsed;
        }
        


        /// <summary>
        /// Only digit keys (48 to 57), key 190 and backspace (8) reach the text box. All other keys
        /// are marked handled and dropped.
        /// </summary>
        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            int keyCode = e.PlatformKeyCode;
            if (keyCode == 8 || keyCode == 190 || (keyCode >= 48 && keyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to the page's own URI with Reset=true appended, rather than clearing each
            // field by hand.
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the phone's mail composer with the text from the last successful Calculate.
            // Results from earlier runs stay in myBodyText until Calculate runs again.
            var emailComposer = new EmailComposeTask();
            emailComposer.Subject = "Loan Calculation from Financial Calculators";
            emailComposer.Body = myBodyText;
            emailComposer.Show();
        }

        /// <summary>
        /// Checks the same inputs as Calculate and then hands them to AmortizationTable.xaml as
        /// query parameters. The loan fields are passed as parsed numbers; the extra fields are
        /// passed as their raw text.
        /// </summary>
        private void AmartizationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any parse failure here, including an empty box or an int overflow, falls through
                // to the catch below and shows the alert.
                double loanAmount = double.Parse(Util.utlStrNum(this.LoanAmountInput.Text));
                double interestRate = double.Parse(Util.utlStrNum(this.InterestRateInput.Text));
                string years = Util.utlStrNum(this.YearsInput.Text);
                string months = Util.utlStrNum(this.MonthsInput.Text);

                // The term is in months, so 30 years and 6 months gives 30 * 12 + 6 = 366. A zero
                // term returns without any message.
                int loanPeriod = int.Parse(years) * 12 + int.Parse(months);
                if(loanPeriod == 0) return;

                string extraMonthly = this.ExtraPaymentPerMonthInput.Text;
                string propertyTax = this.PropertyTaxInput.Text;
                string insurance = this.InsuranceInput.Text;
                string propertyPrice = this.PropertyPriceInput.Text;
                string pmi = this.PMIInput.Text;

                // The label "Advanced" means the extra inputs are collapsed, so their leftover
                // text is blanked and not sent to the table page.
                if ("Advanced".Equals(this.ModeButton.Content))
                {
                    propertyTax = "";
                    insurance = "";
                    propertyPrice = "";
                    pmi = "";
                }

                // A garbled extra field is caught here, before the table page parses it.
                foreach (string field in new[] { extraMonthly, propertyTax, insurance, pmi, propertyPrice }) double.Parse(Util.utlStrNum(field));

                NavigationService.Navigate(
                    new Uri(String.Format("/AmortizationTable.xaml?loanAmount={0}&interestRate={1}&loanPeriod={2}&extraMonthly={3}&propertyTax={4}&insurance={5}&pmi={6}&propertyPrice={7}", loanAmount, interestRate, loanPeriod, extraMonthly, propertyTax, insurance, pmi, propertyPrice),
                                        UriKind.Relative));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The label names the mode the button switches to. Calculate and the amortization handler
        /// compare against these exact strings, so the label text and this check must change
        /// together.
        /// </summary>
        private void ModeButton_Click(object sender, RoutedEventArgs e)
        {
            if ("Advanced".Equals(this.ModeButton.Content))
            {
                this.PropertyTax.Visibility = Visibility.Visible;
                this.PropertyTaxInput.Visibility = Visibility.Visible;
                this.PropertyTaxPerYear.Visibility = Visibility.Visible;
                this.Insurance.Visibility = Visibility.Visible;
                this.InsuranceInput.Visibility = Visibility.Visible;
                this.InsurancePerYear.Visibility = Visibility.Visible;
                this.PMI.Visibility = Visibility.Visible;
                this.PMIInput.Visibility = Visibility.Visible;
                this.PMIPerYear.Visibility = Visibility.Visible;
                this.PropertyPrice.Visibility = Visibility.Visible;
                this.PropertyPriceInput.Visibility = Visibility.Visible;
                this.ModeButton.Content = "Basic";
                
            }
            else
            {
                this.PropertyTax.Visibility = Visibility.Collapsed;
                this.PropertyTaxInput.Visibility = Visibility.Collapsed;
                this.PropertyTaxPerYear.Visibility = Visibility.Collapsed;
                this.Insurance.Visibility = Visibility.Collapsed;
                this.InsuranceInput.Visibility = Visibility.Collapsed;
                this.InsurancePerYear.Visibility = Visibility.Collapsed;
                this.PMI.Visibility = Visibility.Collapsed;
                this.PMIInput.Visibility = Visibility.Collapsed;
                this.PMIPerYear.Visibility = Visibility.Collapsed;
                this.PropertyPrice.Visibility = Visibility.Collapsed;
                this.PropertyPriceInput.Visibility = Visibility.Collapsed;
                this.ModeButton.Content = "Advanced";           
            }
        }

        /// <summary>
        /// Works out the results in a fixed order. First the base payment and totals, then the
        /// extra-payment payoff, then tax and insurance, then PMI, and finally the labels and email
        /// text. Any exception shows the alert and leaves the result rows as they were.
        /// </summary>
        private void Calculate()
        {

            try
            {
                double loanAmount = double.Parse(Util.utlStrNum(this.LoanAmountInput.Text));
                double interestRate = double.Parse(Util.utlStrNum(this.InterestRateInput.Text));
                string years = Util.utlStrNum(this.YearsInput.Text);
                string months = Util.utlStrNum(this.MonthsInput.Text);

                int loanPeriod = int.Parse(years) * 12 + int.Parse(months);
                if (loanPeriod == 0) return;

                // The value from calcLoan is used as the monthly loan payment. It is multiplied by
                // the term for the total and later reused for the mortgage constant.
                var mortgage = Util.calcLoan(loanAmount, interestRate, loanPeriod);
                var totalPayment = Util.calcLoan(loanAmount, interestRate, loanPeriod) * loanPeriod;
                // With a zero rate the total is simply the amount borrowed.
                if (interestRate == 0) totalPayment = loanAmount;
                var totalInterest = totalPayment - loanAmount;

                // Kept outside the extra-payment block so the email text can use it later.
                String tempPayoff = "";

                if (!"".Equals(this.ExtraPaymentPerMonthInput.Text))
                {
                    // Monthly rate as a fraction: 6% a year gives 6 / 100 / 12 = 0.005.
                    double r = interestRate/100/12;
                    double pmt = mortgage + double.Parse(Util.utlStrNum(this.ExtraPaymentPerMonthInput.Text));
                    // Months needed to repay the loan at the larger payment: n = -log(1 - r*P/pmt)
                    // / log(1 + r). For example, with P = 100000, r = 0.005 and pmt = 1000, n =
                    // 0.30103 / 0.0021661 ≈ 138.98. The log needs pmt to be larger than r*P, which
                    // here is 500.
                    double n = -Math.Log10(1 - r * loanAmount / pmt) / Math.Log10(1 + r);
                    // Total paid with the extra payment, rounded to cents: 138.98 * 1000 gives
                    // about 138,976.
                    var realPmt = Math.Round(n * pmt * 100);
                    realPmt /= 100;

                    // At a zero rate, log10(1 + r) is 0, so the formula above divides by zero.
                    // Instead, n is plain division and the total paid is just the loan.
                    if (interestRate == 0)
                    {
                        n = loanAmount / pmt;
                        realPmt = loanAmount;
                    }
                    // A part month counts as a full payment, so 138.98 becomes 139. On a 360-month
                    // term that means paying off 360 - 139 = 221 months earlier.
                    int payoffMonths = (int)Math.Round(Math.Ceiling(n));
                    int payoff = loanPeriod - payoffMonths;

                    // The saving is the total without the extra payment minus the total with it,
                    // before tax, insurance or PMI are added.
                    this.InterestSavingResult.Text = String.Format("{0:C}", (totalPayment - realPmt));
                    string month = " months";
                    // The singular form is also used for 0 or a negative count.
                    if (payoff < 2) month = " month";
                    tempPayoff = payoff + month;
                    this.PayoffEarlierByResult.Text = String.Format("{0:C}", tempPayoff);
                    // From here on, the total is the extra-payment total, so tax, insurance and
                    // PMI are added on top of the shorter payoff.
                    totalPayment = realPmt;
                    totalInterest = totalPayment - loanAmount;

                    this.AdditionalPaymentTitle.Visibility = Visibility.Visible; ;
                    this.InterestSaving.Visibility = Visibility.Visible;
                    this.InterestSavingResult.Visibility = Visibility.Visible;
                    this.PayoffEarlierBy.Visibility = Visibility.Visible;
                    this.PayoffEarlierByResult.Visibility = Visibility.Visible;
                }
                else
                {
                    this.AdditionalPaymentTitle.Visibility = Visibility.Collapsed; ;
                    this.InterestSaving.Visibility = Visibility.Collapsed;
                    this.InterestSavingResult.Visibility = Visibility.Collapsed;
                    this.PayoffEarlierBy.Visibility = Visibility.Collapsed;
                    this.PayoffEarlierByResult.Visibility = Visibility.Collapsed;
                }
                // paymentWithExtra keeps the loan payment plus the extra amount but not tax or insurance. The
                // PMI loop below uses it to work out how much principal is repaid each month.
                var paymentWithExtra = mortgage;
                if (!"".Equals(this.ExtraPaymentPerMonthInput.Text.Trim()))
                {
                    paymentWithExtra = mortgage + double.Parse(Util.utlStrNum(this.ExtraPaymentPerMonthInput.Text.Trim()));
                }
                // Yearly tax is counted only when the extra inputs are visible. 2400 a year adds
                // 2400 / 12 = 200 to the monthly payment and 200 × term to the total. The total
                // interest has already been computed, so tax is not counted as interest.
                if (!"".Equals(this.PropertyTaxInput.Text.Trim()) && "Basic".Equals(this.ModeButton.Content))
                {
                    var propertyTax = double.Parse(Util.utlStrNum(this.PropertyTaxInput.Text.Trim()));
                    mortgage += propertyTax / 12;
                    totalPayment += (propertyTax / 12 * loanPeriod);
                }

                // Insurance is handled in the same way as tax: one twelfth of the yearly amount
                // goes into the monthly payment and the total, but not into the interest.
                if (!"".Equals(this.InsuranceInput.Text.Trim()) && "Basic".Equals(this.ModeButton.Content))
                {
                    var insurance = double.Parse(Util.utlStrNum(this.InsuranceInput.Text.Trim()));
                    mortgage += insurance / 12;
                    totalPayment += (insurance / 12 * loanPeriod);
                }

                var firstMonth = 0.0;
                var isPMIValid = false;
                var monthCount = 0;
                // PMI needs both the PMI rate and the property price, and the extra inputs must be
                // showing.
                if (!"".Equals(this.PMIInput.Text.Trim()) && !"".Equals(this.PropertyPriceInput.Text.Trim()) && "Basic".Equals(this.ModeButton.Content))
                {
                    var propertyPrice = double.Parse(Util.utlStrNum(this.PropertyPriceInput.Text));
                    // PMI applies only when the loan is more than 80% of the price and no larger
                    // than the price. For example, 190000 / 200000 = 0.95 qualifies.
                    if (loanAmount / propertyPrice > 0.8 && loanAmount <= propertyPrice)
                    {
                        isPMIValid = true;
                        var pmi = double.Parse(Util.utlStrNum(this.PMIInput.Text));
                        // The first-months payment is the payment including tax and insurance plus
                        // monthly PMI. For example, 0.5% of 190000 / 12 = 79.17.
                        firstMonth = mortgage + pmi / 100 * loanAmount / 12;
                        double tempLoan = loanAmount;
                        // Steps through the schedule with paymentWithExtra until the balance falls
                        // to 80% of the price. Each month that stays above 80% adds one month of
                        // PMI to the total. If the balance never falls that far within the term,
                        // monthCount stays 0.
                        for (int j = 1; j < loanPeriod; j++)
                        {
                            var interest = tempLoan * interestRate / 100 / 12;
                            var principle = paymentWithExtra - interest;
                            tempLoan -= principle;
                            if (tempLoan / propertyPrice <= 0.8)
                            {
                                monthCount = j - 1;
                                break;
                            }
                            else
                            {
                                totalPayment += (pmi / 100 * loanAmount / 12);

                            }
                        }
                    // Both labels use the same monthCount, so the email lines built later match
                    // what is shown.
                    this.FirstMonths.Text = "First " + monthCount + " months: ";
                    this.FirstMonthsResult.Text = String.Format("{0:C}", firstMonth);
                    this.MonthlyPMIResult.Text = String.Format("{0:C}", pmi / 100 * loanAmount / 12);
                    this.AfterMonthsResult.Text = "After " + monthCount + " months";
                    if (!"0".Equals(Util.utlStrNum(firstMonth + "")) && isPMIValid)
                    {
                        this.FirstMonths.Visibility = Visibility.Visible;
                        this.FirstMonthsResult.Visibility = Visibility.Visible;
                        this.MonthlyPMI.Visibility = Visibility.Visible;
                        this.MonthlyPMIResult.Visibility = Visibility.Visible;
                        this.AfterMonthsResult.Visibility = Visibility.Visible;
                    }
                    }
                    else
                    {
                        this.FirstMonths.Visibility = Visibility.Collapsed;
                        this.FirstMonthsResult.Visibility = Visibility.Collapsed;
                        this.MonthlyPMI.Visibility = Visibility.Collapsed;
                        this.MonthlyPMIResult.Visibility = Visibility.Collapsed;
                        this.AfterMonthsResult.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    this.FirstMonths.Visibility = Visibility.Collapsed;
                    this.FirstMonthsResult.Visibility = Visibility.Collapsed;
                    this.MonthlyPMI.Visibility = Visibility.Collapsed;
                    this.MonthlyPMIResult.Visibility = Visibility.Collapsed;
                    this.AfterMonthsResult.Visibility = Visibility.Collapsed;
                }


                // The monthly and annual figures include tax and insurance but not PMI.
                this.MonthlyPaymentResult.Text = String.Format("{0:C}", mortgage);
                this.TotalPaymentResult.Text =  String.Format("{0:C}", totalPayment);
                this.TotalInterestResult.Text = String.Format("{0:C}", totalInterest);
                this.AnnualPaymentResult.Text = String.Format("{0:C}", (mortgage * 12));
                // The mortgage constant is the yearly loan payment, without tax and insurance, as a
                // percentage of the loan. For example, 1200 * 12 / 200000 gives 7.2%.
                this.MortgageConstantResult.Text = String.Format("{0:0.##}%", (100*Util.calcLoan(loanAmount, interestRate, loanPeriod)*12/loanAmount));

                // The email body is rebuilt from scratch on each run. It echoes the inputs as
                // typed and then copies the formatted result labels.
                myBodyText = "Loan Amount: " + String.Format("{0:C}", double.Parse(Util.utlStrNum(this.LoanAmountInput.Text))) + "\n";
                myBodyText += "Interest Rate: " + this.InterestRateInput.Text + "% per year \n";
                myBodyText += "Loan Term: " + years + " years " + months + " months\n";
                if (!"".Equals(this.ExtraPaymentPerMonthInput.Text.Trim()))
                {
                    myBodyText += "Extra Payment Per Month: " + this.ExtraPaymentPerMonthInput.Text + "\n";
                }
                if (!"".Equals(this.PropertyTaxInput.Text.Trim()) && "Basic".Equals(this.ModeButton.Content))
                {
                    myBodyText += "Property Tax: " + this.PropertyTaxInput.Text.Trim() + " per year\n";
                }
                if (!"".Equals(this.InsuranceInput.Text.Trim()) && "Basic".Equals(this.ModeButton.Content))
                {
                    myBodyText += "Insurance: " + Util.utlStrNum(this.InsuranceInput.Text) + " per year\n";
                }
                if (isPMIValid)
                {
                    myBodyText += "PMI: " + this.PMIInput.Text + "% per year\n";
                    myBodyText += "Property Price: " + this.PropertyPriceInput.Text + "\n";
                }
                myBodyText += "\nYou will pay: \n\n";
                if (isPMIValid)
                {
                    myBodyText += "First " + monthCount + " months: " + this.FirstMonthsResult.Text + "\n";
                    myBodyText += "Monthly PMI: " + this.MonthlyPMIResult.Text + "\n";
                    myBodyText += "After " + monthCount + " months\n";
                }
                myBodyText += "Monthly payment: " + this.MonthlyPaymentResult.Text + "\n";
                myBodyText += "Total payment: " + this.TotalPaymentResult.Text + "\n";
                myBodyText += "Total Interest: " + this.TotalInterestResult.Text + "\n";
                myBodyText += "Annual Payment: " + this.AnnualPaymentResult.Text + "\n";
                myBodyText += "Mortgage Constant: " + this.MortgageConstantResult.Text +"\n";
                if (!"".Equals(this.ExtraPaymentPerMonthInput.Text.Trim()))
                {
                    // When there is an extra payment, a leading newline is added and the
                    // additional-payment section is appended at the end.
                    myBodyText = "\n" + myBodyText + "With Additional Payment \n";
                    myBodyText += "Interest Saving: " + this.InterestSavingResult.Text + "\n";
                    myBodyText += "Payoff Earlier by: " + tempPayoff + "\n";
                }
            }
            catch (Exception ex)
            {


                Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                // This early return stops the result rows and buttons below from being made
                // visible after a failed run.
                return;
            }

            // These rows and buttons become visible only after the whole try block has finished.
            this.MonthlyPayment.Visibility = Visibility.Visible;
            this.MonthlyPaymentResult.Visibility = Visibility.Visible; 
            this.TotalPayment.Visibility = Visibility.Visible;
            this.TotalPaymentResult.Visibility = Visibility.Visible;
            this.TotalInterest.Visibility = Visibility.Visible;
            this.TotalInterestResult.Visibility = Visibility.Visible;
            this.AnnualPayment.Visibility = Visibility.Visible;
            this.AnnualPaymentResult.Visibility = Visibility.Visible;
            this.MortgageConstant.Visibility = Visibility.Visible;
            this.MortgageConstantResult.Visibility = Visibility.Visible;
            this.EmailButton.Visibility = Visibility.Visible;
            this.AmortizationButton.Visibility = Visibility.Visible;
        }

    }
}
