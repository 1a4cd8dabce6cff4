/*
 * Drives the TVM, loan, compound interest, credit card payoff, retirement and tip calculators
 * through the phone host, one fresh phone per test, and checks results against worked figures.
 * Values come from the printed screen through Value, which returns the text after an element's
 * name, with boxes in square brackets. Mails, alerts and message boxes are read from what Phone.Do
 * returns. The tip test also reads IsolatedStorageSettings to see the saved tax choice. Several
 * tests end by tapping Reset and checking empty boxes and hidden results.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace FinancialCalculators.Tests
{
    /// <summary>TVM, loan, compound interest, credit card payoff, retirement/401k and tip, used through the host.</summary>
    public class TvmLoanInterestPayoffRetirementTipTests
    {
        /// <summary>What the shown element of this name holds (a box as [text]), or null when it is not shown.</summary>
        static string Value(string screen, string name)
        {
            // The leading space keeps names apart: " Result: " matches "TextBlock Result: ..." but
            // not "TextBlock RoundupResult: ...", where a letter comes before Result.
            string key = " " + name + ": ";
            // The first matching line wins and the rest of that line is returned; no match gives
            // null, which the tests read as a hidden element.
            return screen.Split('\n').Where(l => l.Contains(key)).Select(l => l.Substring(l.IndexOf(key) + key.Length)).FirstOrDefault();
        }

        [Fact]
        public void TvmSolvesEachUnknownMailsTheResultAndResets()
        {
            var phone = Phone.Start();
            phone.Open("TVM Calculator");
            phone.Do("clear PresentValueInput", "type PresentValueInput -3800", "clear RateInput", "type RateInput 8",
                     "clear PeriodsInput", "type PeriodsInput 36", "tap FVButton");
            // 3800 × (1 + 0.08/12)^36 ≈ 3800 × 1.2702 = 4826.9, with the monthly compounding the
            // mail confirms.
            Assert.Equal("[4826.9]", Value(phone.Show(), "FutureValueInput"));
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("Future Value (FV): 4826.9\n", mail);
            Assert.Contains("Compound: Monthly\nMode: End", mail);

            // 10000 borrowed at 1% a month for 12 months: 888.49 a month; rate and term solve back to 12.
            phone.Do("clear PresentValueInput", "type PresentValueInput 10000", "clear FutureValueInput", "type FutureValueInput 0",
                     "clear RateInput", "type RateInput 12", "clear PeriodsInput", "type PeriodsInput 12", "tap PMTButton");
            // Negative because the payment flows the other way from the 10000 received.
            Assert.Equal("[-888.49]", Value(phone.Show(), "PaymentInput"));
            // Clearing a box and tapping its button solves for that box, here back to 12 and 12.
            phone.Do("clear RateInput", "tap RateButton", "clear PeriodsInput", "tap PeriodButton");
            string screen = phone.Show();
            Assert.Equal("[12]", Value(screen, "RateInput"));
            Assert.Equal("[12]", Value(screen, "PeriodsInput"));
            phone.Do("tap beginningRadioButton", "tap PMTButton");
            // Paying at the start of each period divides the payment by 1.01: 888.49 / 1.01 =
            // 879.69.
            Assert.Equal("[-879.69]", Value(phone.Show(), "PaymentInput"));
            phone.Do("clear RateInput", "tap RateButton");
            Assert.Equal("[12]", Value(phone.Show(), "RateInput"));
            // With compounding choice 0 the 12 rate applies whole to each of the 12 periods: 1000
            // × 1.12^12 ≈ 3895.98.
            phone.Do("select lpkCompounding 0", "clear PresentValueInput", "type PresentValueInput -1000", "clear PaymentInput", "tap FVButton");
            Assert.Equal("[3895.98]", Value(phone.Show(), "FutureValueInput"));

            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Equal("[0]", Value(screen, "FutureValueInput"));
            Assert.Equal("(x) End", Value(screen, "endRadioButton"));
            // Reset puts back End mode and compounding choice 3.
            Assert.Contains("lpkCompounding: selected 3", screen);
        }

        [Fact]
        public void LoanGivesPaymentsExtraPaymentSavingAmortizationAndAdvancedPmi()
        {
            var phone = Phone.Start();
            phone.Open("Loan Calculator");
            phone.Do("type LoanAmountInput 10000", "type InterestRateInput 12", "type YearsInput 1", "tap Calculate");
            string screen = phone.Show();
            Assert.Equal("$888.49", Value(screen, "MonthlyPaymentResult"));
            // Total is 12 × 888.49 = 10661.88, so interest is 661.88; a one-year term makes the
            // annual payment equal the total, and the mortgage constant is 10661.88 / 10000 =
            // 106.62%.
            Assert.Equal("$10,661.88", Value(screen, "TotalPaymentResult"));
            Assert.Equal("$661.88", Value(screen, "TotalInterestResult"));
            Assert.Equal("$10,661.88", Value(screen, "AnnualPaymentResult"));
            Assert.Equal("106.62%", Value(screen, "MortgageConstantResult"));
            // There is no saving line until an extra payment is given.
            Assert.Null(Value(screen, "InterestSavingResult"));

            // 100 more a month pays it off in 11 months instead of 12.
            phone.Do("type ExtraPaymentPerMonthInput 100", "tap Calculate");
            screen = phone.Show();
            Assert.Equal("1 month", Value(screen, "PayoffEarlierByResult"));
            Assert.Equal("$66.50", Value(screen, "InterestSavingResult"));
            Assert.Contains("Payoff Earlier by: 1 month\n", phone.Do("tap EmailButton"));
            phone.Do("tap Amortization");
            string[] rows = Phone.Rows(phone.Show());
            Assert.Equal(11, rows.Length);
            // Month 1: interest 1% of 10000 = 100, principal 988.49 − 100 = 888.49, balance
            // 9111.51. The eleventh payment is only what is left, 704.43 plus 7.04 interest.
            Assert.EndsWith("#0 1 | $988.49 | $100.00 | $888.49 | $9,111.51", rows[0]);
            Assert.EndsWith("#10 11 | $711.47 | $7.04 | $704.43 | $0.00", rows[10]);

            // 180000 at 6% for 30 years is 1079.19 a month, plus 200 tax and 100 insurance; PMI of
            // 0.5% is 75 a month while the loan is above 80% of the price.
            phone.Do("back", "tap ResetButton", "type LoanAmountInput 180000", "type InterestRateInput 6", "type YearsInput 30", "tap ModeButton",
                     "type PropertyTaxInput 2400", "type InsuranceInput 1200", "type PMIInput 0.5", "type PropertyPriceInput 200000", "tap Calculate");
            screen = phone.Show();
            Assert.Equal("$1,379.19", Value(screen, "MonthlyPaymentResult"));
            Assert.Equal("$75.00", Value(screen, "MonthlyPMIResult"));
            // The first months add the PMI to the monthly payment: 1379.19 + 75 = 1454.19.
            Assert.Equal("$1,454.19", Value(screen, "FirstMonthsResult"));
            Assert.Contains("PMI: 0.5% per year\nProperty Price: 200000\n", phone.Do("tap EmailButton"));
            phone.Do("tap Amortization");
            rows = Phone.Rows(phone.Show());
            Assert.Equal(360, rows.Length);
            // Month 1 interest is 0.5% of 180000 = 900 and principal 1079.19 − 900 = 179.19,
            // leaving 179820.81; the 360th row reaches 0.
            Assert.EndsWith("#0 1 | $1,454.19 | $900.00 | $179.19 | $179,820.81", rows[0]);
            Assert.EndsWith(" $0.00", rows[359]);
        }

        [Fact]
        public void LoanWithZeroTermShowsNoResult()
        {
            var phone = Phone.Start();
            phone.Open("Loan Calculator");
            string printed = phone.Do("type LoanAmountInput 10000", "type InterestRateInput 12", "type YearsInput 0", "tap Calculate");
            // A zero term prints no message box and leaves the result hidden.
            Assert.DoesNotContain("[MessageBox]", printed);
            Assert.Null(Value(phone.Show(), "MonthlyPaymentResult"));
        }

        [Fact]
        public void LoanAtNoInterestTakesBackspaceAndAlertsOnAGarbledFieldBeforeTheTable()
        {
            // A mistyped 0 is taken back; 12000 at 0% over a year is 1000 a month.
            var phone = Phone.Start();
            phone.Open("Loan Calculator");
            phone.Do("type LoanAmountInput 120000", "erase LoanAmountInput", "type InterestRateInput 0", "type YearsInput 1", "tap Calculate");
            string screen = phone.Show();
            Assert.Equal("[12000]", Value(screen, "LoanAmountInput"));
            Assert.Equal("$1,000.00", Value(screen, "MonthlyPaymentResult"));

            const string alert = "[MessageBox] Alert: Please enter valid number! ";
            // A garbled extra payment, then a garbled loan amount, each stop the table with the
            // alert; the loan page stays shown, so the table never opened.
            Assert.Contains(alert, phone.Do("type ExtraPaymentPerMonthInput 1.2.3", "tap Amortization"));
            Assert.Contains(alert, phone.Do("clear ExtraPaymentPerMonthInput", "clear LoanAmountInput", "type LoanAmountInput 1.2.3", "tap Amortization"));
            Assert.StartsWith("/LoanCalculator/LoanCalculator.xaml\n", phone.Show());
        }

        [Fact]
        public void CompoundInterestForEachCompoundingWithItsTable()
        {
            var phone = Phone.Start();
            phone.Open("Compound Interest Calculator");
            phone.Do("type PrincipalAmountInput 1000", "type MonthlyDepositInput 100", "type PeriodInput 12", "type AnnualInterestRateInput 5", "tap Calculate");
            // The period counts months: 1000 grows to 1051.16 at 5%/12 a month and twelve deposits
            // of 100 to 1227.89, 2279.05 in all.
            Assert.Equal("$2,279.05", Value(phone.Show(), "MaturityValueResult"));
            phone.Do("select lpkCompounding 5", "tap Calculate");
            string screen = phone.Show();
            // Choice 5, No Compound, pays simple interest on the principal only: 1000 × 5% = 50,
            // on top of the 2200 paid in.
            Assert.Equal("$50.00", Value(screen, "InterestAmountResult"));
            Assert.Equal("$2,250.00", Value(screen, "MaturityValueResult"));
            Assert.Contains("Compounding: No Compound\n\nBalance will be: \n\nInterest Amount: $50.00\nMaturity Value: $2,250.00", phone.Do("tap EmailButton"));

            phone.Do("tap InterestTableButton");
            string[] rows = Phone.Rows(phone.Show());
            Assert.Equal(12, rows.Length);
            // The interest column is a running total: 4.17 in month 1 (1000 × 0.05/12) and 50.00
            // by month 12; month 1's balance is 1000 + 100 + 4.17.
            Assert.EndsWith("#0 1 | $4.17 | $1,104.17", rows[0]);
            Assert.EndsWith("#11 12 | $50.00 | $2,250.00", rows[11]);

            // At 0% the balance is what was paid in; a part month (12.5) gives no row of its own.
            phone.Do("back", "select lpkCompounding 1", "clear AnnualInterestRateInput", "type AnnualInterestRateInput 0",
                     "clear PeriodInput", "type PeriodInput 12.5", "tap Calculate");
            // At 0%, 1000 + 12.5 × 100 = 2250, while the table stops at twelve whole months, 1000
            // + 12 × 100 = 2200.
            Assert.Equal("$2,250.00", Value(phone.Show(), "MaturityValueResult"));
            phone.Do("tap InterestTableButton");
            rows = Phone.Rows(phone.Show());
            Assert.Equal(12, rows.Length);
            Assert.EndsWith("#11 12 | $0.00 | $2,200.00", rows[11]);
            phone.Do("back", "tap ResetButton");
            screen = phone.Show();
            Assert.Equal("[]", Value(screen, "PrincipalAmountInput"));
            Assert.Null(Value(screen, "MaturityValueResult"));
        }

        [Fact]
        public void CreditCardPayoffGivesMonthsOrPaymentAndResets()
        {
            var phone = Phone.Start();
            phone.Open("Credit Card Payoff Calculator");
            // The email button stays hidden until there is a result, and is hidden again after
            // reset.
            Assert.Null(Value(phone.Show(), "EmailButton"));
            phone.Do("type CreditCardBalanceInput 1000", "type CreditInterestRateInput 18", "type PaymentPerMonthInput 50", "tap Calculate");
            Assert.Equal("It will take you 24 months to pay off your credit card.", Value(phone.Show(), "Result"));
            Assert.Contains("Payment per Month: $50.00\n\nIt will take you 24 months", phone.Do("tap EmailButton"));

            // Typing the months clears the payment: 1000 at 1.5% a month over 12 months is 91.68 a month.
            phone.Do("type DebtFreeMonthsInput 12");
            Assert.Equal("[]", Value(phone.Show(), "PaymentPerMonthInput"));
            phone.Do("tap Calculate");
            Assert.Equal("It will take you $91.68 every month to pay off your credit card.", Value(phone.Show(), "Result"));
            phone.Do("type PaymentPerMonthInput 50");
            // Typing a payment clears the months box in turn.
            Assert.Equal("[]", Value(phone.Show(), "DebtFreeMonthsInput"));
            // At 0% the balance is simply divided by the payment.
            phone.Do("clear CreditInterestRateInput", "type CreditInterestRateInput 0", "tap Calculate");
            Assert.Equal("It will take you 20 months to pay off your credit card.", Value(phone.Show(), "Result"));

            phone.Do("tap ResetButton");
            string screen = phone.Show();
            Assert.Equal("[]", Value(screen, "CreditCardBalanceInput"));
            // After reset the result line is still shown, but empty.
            Assert.Equal("", Value(screen, "Result"));
            Assert.Null(Value(screen, "EmailButton"));
        }

        [Fact]
        public void CreditCardPaymentBelowTheInterestIsNotEnough()
        {
            var phone = Phone.Start();
            phone.Open("Credit Card Payoff Calculator");
            phone.Do("type CreditCardBalanceInput 1000", "type CreditInterestRateInput 18", "type PaymentPerMonthInput 10", "tap Calculate");
            // 1.5% of 1000 is 15 of interest a month, more than the 10 paid.
            Assert.StartsWith("Your payments are not enough to cover the accumulated interest.", Value(phone.Show(), "Result"));
        }

        [Fact]
        public void RetirementAmountFollowsEachChangeAndStep()
        {
            var phone = Phone.Start();
            phone.Open("Retirement/401k Calculator");
            Assert.Null(Value(phone.Show(), "Result"));
            phone.Do("type CurrentlySavedInput 10000", "type MonthlySalaryInput 5000");
            // With only savings and salary typed, the result is the savings alone.
            Assert.Equal("$10,000.00", Value(phone.Show(), "Result"));

            // 10000 saved plus 6% + 3% of 5000 (450) a month, 10 years at 6% a year: 91939.67.
            phone.Do("clear ContributionInput", "type ContributionInput 6", "clear EmployerMatchInput", "type EmployerMatchInput 3",
                     "clear YearsUntilRetiredInput", "type YearsUntilRetiredInput 10", "clear ReturnRateInput", "type ReturnRateInput 5", "tap ReturnRateAdd");
            // ReturnRateAdd steps 5 to 6, the rate this figure and the later mail use.
            Assert.Equal("$91,939.67", Value(phone.Show(), "Result"));
            phone.Do("tap ContributionMinus");
            string screen = phone.Show();
            // ContributionMinus steps by 0.5: 6 − 0.5 = 5.5, so the monthly addition falls to 8.5%
            // of 5000 = 425.
            Assert.Equal("[5.5]", Value(screen, "ContributionInput"));
            Assert.Equal("$87,842.69", Value(screen, "Result"));
            Assert.Contains("Contribution: 5.5%\nEmployer Match: 3%\nReturn Rate: 6%\nYears Until Retire: 10\n", phone.Do("tap EmailButton"));
            // A decimal rate steps by 1, and an empty years box counts as 0.
            phone.Do("clear ReturnRateInput", "type ReturnRateInput 6.5", "tap ReturnRateAdd", "clear YearsUntilRetiredInput", "tap YearsUntilRetiredAdd");
            screen = phone.Show();
            // 6.5 + 1 = 7.5, and the empty years box goes 0 + 1 = 1.
            Assert.Equal("[7.5]", Value(screen, "ReturnRateInput"));
            Assert.Equal("[1]", Value(screen, "YearsUntilRetiredInput"));

            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Equal("[]", Value(screen, "CurrentlySavedInput"));
            Assert.Null(Value(screen, "Result"));
        }

        [Fact]
        public void RetirementMatchAboveContributionAlertsAndCountsOnlyTheContribution()
        {
            var phone = Phone.Start();
            phone.Open("Retirement/401k Calculator");
            phone.Do("type MonthlySalaryInput 1000", "clear YearsUntilRetiredInput", "type YearsUntilRetiredInput 1", "tap ContributionAdd");
            // The second match step lifts the match above the contribution, which prints the
            // alert.
            string printed = phone.Do("tap EmployerMatchAdd", "tap EmployerMatchAdd");
            Assert.Contains("[MessageBox] Alert: You will not get full match from your employer", printed);
            // 0.5% + 0.5% (not 1%) of 1000 for 12 months.
            Assert.Equal("$120.00", Value(phone.Show(), "Result"));
        }

        [Fact]
        public void TipFollowsInputsStepsAndTheTaxSetting()
        {
            var phone = Phone.Start();
            phone.Open("Tip Calculator");
            Assert.Null(Value(phone.Show(), "TotalTipAmountResult"));
            phone.Do("type BillInput 100", "type TaxInput 8", "tap SplitAdd");
            string screen = phone.Show();
            // The tip is 15% of the 100 bill before tax; a split of 2 gives (100 + 8 + 15) / 2 =
            // 61.50 each.
            Assert.Equal("$15.00", Value(screen, "TotalTipAmountResult"));
            Assert.Equal("$61.50", Value(screen, "EachPayResult"));
            // Rounding each share up to 62 makes 124 in all, a tip of 124 − 108 = 16 on the 100
            // bill, 16%.
            Assert.Equal("Round each payment up: each pay $62.00; Tip percentage is 16%", Value(screen, "RoundupResult"));

            phone.Do("tap SettingButton", "tap tipAfterTaxRadioButton", "tap OKButton");
            // The after-tax choice is saved as YES under TIP_TAX.
            Assert.Equal("YES", IsolatedStorageSettings.ApplicationSettings["TIP_TAX"]);
            screen = phone.Show();
            Assert.Equal("/TipCalculator/TipCalculator.xaml", screen.Split('\n')[0]);
            // The tip is now 15% of 108 = 16.20, total 124.20, each 8.10 of tip and 62.10 to pay;
            // rounding up to 63 gives 18 on 108, 16.67%.
            Assert.Equal("$16.20", Value(screen, "TotalTipAmountResult"));
            Assert.Equal("$124.20", Value(screen, "TotalCheckResult"));
            Assert.Equal("$8.10", Value(screen, "EachTipAmountResult"));
            Assert.Equal("$62.10", Value(screen, "EachPayResult"));
            Assert.Equal("Round each payment up: each pay $63.00; Tip percentage is 16.67%", Value(screen, "RoundupResult"));

            phone.Do("tap SettingButton");
            Assert.Equal("(x) Tip after tax", Value(phone.Show(), "tipAfterTaxRadioButton"));
            phone.Do("tap tipBeforeTaxRadioButton", "tap CancelButton", "tap TipPercentMinus");
            // Cancel drops the before-tax pick, so YES stays; TipPercentMinus makes 14%, and 14%
            // of 108 = 15.12.
            Assert.Equal("YES", IsolatedStorageSettings.ApplicationSettings["TIP_TAX"]);
            Assert.Equal("$15.12", Value(phone.Show(), "TotalTipAmountResult"));
            Assert.Contains("Tip percentage: 14%\nSplit: 2\n\nCalculation Result: \n\nTotal Tip Amount: $15.12\n", phone.Do("tap EmailButton"));
            phone.Do("clear TipPercentInput", "type TipPercentInput 15.5", "tap TipPercentAdd");
            // A decimal tip steps by 1: 15.5 to 16.5.
            Assert.Equal("[16.5]", Value(phone.Show(), "TipPercentInput"));

            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Equal("[]", Value(screen, "BillInput"));
            Assert.Null(Value(screen, "TotalTipAmountResult"));
        }

        [Fact]
        public void InputThatCannotBeCalculatedShowsTheAlert()
        {
            var phone = Phone.Start();
            phone.Open("TVM Calculator");
            // Money paid and received with the same sign: no rate solves it.
            Assert.Contains("[MessageBox] Alert: Cannot calculate, please check input!", phone.Do("clear PresentValueInput", "type PresentValueInput 1000",
                "clear PaymentInput", "type PaymentInput 100", "clear FutureValueInput", "type FutureValueInput 1000", "clear PeriodsInput", "type PeriodsInput 12", "tap RateButton"));
            // A garbled present value gives the same cannot-calculate alert.
            Assert.Contains("[MessageBox] Alert: Cannot calculate, please check input!", phone.Do("clear PresentValueInput", "type PresentValueInput 1.2.3", "tap FVButton"));

            const string alert = "[MessageBox] Alert: Please enter valid number! ";
            phone.Do("back");
            phone.Open("Loan Calculator");
            // The other calculators answer garbled input with the valid-number alert instead.
            Assert.Contains(alert, phone.Do("type LoanAmountInput 1.0.0", "type YearsInput 1", "tap Calculate"));
            phone.Do("back");
            phone.Open("Compound Interest Calculator");
            Assert.Contains(alert, phone.Do("type PrincipalAmountInput 1..", "tap Calculate"));
            // After the failed calculation the interest table button stays hidden.
            Assert.Null(Value(phone.Show(), "InterestTableButton"));
            phone.Do("back");
            phone.Open("Credit Card Payoff Calculator");
            Assert.Contains(alert, phone.Do("type CreditCardBalanceInput 1000", "type CreditInterestRateInput 1.1.", "tap Calculate"));
            phone.Do("back");
            phone.Open("Tip Calculator");
            // The tip calculator alerts on typing alone, with no tap.
            Assert.Contains(alert, phone.Do("type BillInput 1.."));
        }
    }
}
