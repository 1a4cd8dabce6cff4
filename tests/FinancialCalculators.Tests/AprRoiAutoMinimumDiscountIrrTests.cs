/*
 * Drives five calculator pages (APR, ROI, auto loan and lease, credit card minimum payment,
 * discount and tax, and IRR/NPV) through a scripted phone. Each test opens a calculator by its
 * menu title and then types into, taps and selects controls by their x:Name. It then checks the
 * screen text that Show returns and the message boxes and emails reported in what Do returns.
 * Money figures are compared in a $1,234.56 form, and amortization tables are read row by row
 * through Phone.Rows. Most calculators are also checked for their bad-number alert, their handling
 * of a zero term and the way Reset clears inputs and results.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace FinancialCalculators.Tests
{
    /// <summary>APR, ROI, auto loan, credit card minimum, discount and tax, IRR/NPV.</summary>
    public class AprRoiAutoMinimumDiscountIrrTests
    {
        /// <summary>
        /// The exact alert text that every calculator here shows when an input cannot be read as a
        /// number.
        /// </summary>
        const string BadNumber = "[MessageBox] Alert: Please enter valid number!";

        /// <summary>
        /// Gives a test its own phone from Phone.Start, already navigated to the calculator whose
        /// menu title is passed.
        /// </summary>
        static Phone Open(string calculator)
        {
            var phone = Phone.Start();
            phone.Open(calculator);
            return phone;
        }

        [Fact]
        public void AprOfALoanWithFeesItsMailItsTableAndReset()
        {
            // 10500 at 6% over 60 months pays 202.99 a month; 10000 paid off by 202.99 in 60 months is 8.0472% a year.
            // With no rate 10500 over 60 months is 175 a month, so the 500 of costs alone make the APR.
            var phone = Open("APR Calculator");
            phone.Do("type LoanAmountInput 10000", "type ExtraCostInput 500", "type YearsInput 5", "tap CalcuButton");
            Assert.Contains("APRResult: 1.9365%", phone.Show());
            phone.Do("type InterestRateInput 6", "tap CalcuButton");
            string screen = phone.Show();
            Assert.Contains("APRResult: 8.0472%", screen);
            Assert.Contains("MonthlyPaymentResult: $202.99", screen);
            // The total is 202.99 × 60 = 12,179.40. The interest is counted against the 10,000
            // borrowed rather than the 10,500 amortized, so 12,179.40 − 10,000 = 2,179.40.
            Assert.Contains("TotalPaymentResult: $12,179.40", screen);
            Assert.Contains("TotalInterestResult: $2,179.40", screen);
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("[Email] Subject: APR Calculation from Financial Calculators", mail);
            Assert.Contains("Term: 5 years 0 months\n\nYou will pay: \n\nAPR: 8.0472%\nMonthly payment: $202.99", mail);

            phone.Do("tap AmortizationButton");
            string[] rows = Phone.Rows(phone.Show());
            Assert.Equal(60, rows.Length);
            // The table amortizes the 10,500 that includes the costs. Row 1 has interest 10,500 ×
            // 0.5% = 52.50, principal 202.99 − 52.50 = 150.49 and balance 10,500 − 150.49 =
            // 10,349.51. The 60th row ends at zero.
            Assert.EndsWith("1 | $202.99 | $52.50 | $150.49 | $10,349.51", rows[0]);
            Assert.EndsWith("| $0.00", rows[59]);

            phone.Do("back", "tap ResetButton");
            screen = phone.Show();
            // Reset reloads the same page with a Reset=true query, after which the inputs are
            // empty and the APR section is gone.
            Assert.StartsWith("/APRCalculator/APRCalculator.xaml?Reset=true", screen);
            Assert.Contains("LoanAmountInput: []", screen);
            Assert.DoesNotContain("APR: ", screen);
        }

        [Fact]
        public void AprAlertsOnABadNumberAndIgnoresAZeroTerm()
        {
            var phone = Open("APR Calculator");
            // Both Calculate and Amortization reject the malformed amount "1.2.3" with the same
            // alert.
            Assert.Contains(BadNumber, phone.Do("type LoanAmountInput 1.2.3", "type InterestRateInput 6", "type YearsInput 1", "tap CalcuButton"));
            Assert.Contains(BadNumber, phone.Do("tap AmortizationButton"));
            // With the years cleared the term is zero. Neither button then raises an alert, and no
            // result is shown.
            string said = phone.Do("clear LoanAmountInput", "type LoanAmountInput 1000", "clear YearsInput", "tap CalcuButton", "tap AmortizationButton");
            Assert.DoesNotContain("[MessageBox]", said);
            string screen = phone.Show();
            // The current page is still the plain calculator path, so Amortization with a zero
            // term did not navigate, and the APR result stays blank.
            Assert.StartsWith("/APRCalculator/APRCalculator.xaml\n", screen);
            Assert.Contains("APRResult: \n", screen);
        }

        [Fact]
        public void RoiOfAThousandGrowingToFifteenHundredOverTwoAndAHalfYears()
        {
            var phone = Open("ROI Calculator");
            phone.Do("type OringinalInvestmentInput 1000", "type InvestmentReturnInput 1500", "type YearsInput 2", "type MonthsInput 6", "tap CalcuButton");
            string screen = phone.Show();
            Assert.Contains("GainLossResult: $500.00", screen);
            Assert.Contains("ReturnOnInvestmentResult: 50%", screen);
            Assert.Contains("SimpleAnnualizedROIResult: 20%", screen);
            // The simple rate is 50% / 2.5 years = 20%. The compound rate is 1.5^(1/2.5) − 1 =
            // 1.5^0.4 − 1 ≈ 0.1761.
            Assert.Contains("CompoundAnnualizedROIResult: 17.61%", screen);
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("[Email] Subject: ROI Calculation from Financial Calculators", mail);
            Assert.Contains("Gain or Loss: $500.00\nReturn on Investment: 50%\nSimple Annualized ROI: 20%\nCompound Annual ROI: 17.61%", mail);
            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Contains("OringinalInvestmentInput: []", screen);
            Assert.DoesNotContain("GainLoss", screen);
        }

        [Fact]
        public void RoiAlertsOnAMissingAmountAndShowsNothingForAZeroTerm()
        {
            var phone = Open("ROI Calculator");
            // The original investment is left empty, and that alone triggers the bad-number alert.
            Assert.Contains(BadNumber, phone.Do("type InvestmentReturnInput 1500", "type YearsInput 2", "tap CalcuButton"));
            // Once the amount is valid but the term is cleared to zero, the calculator stays
            // silent and shows no results instead of dividing by a zero term.
            string said = phone.Do("type OringinalInvestmentInput 1000", "clear YearsInput", "tap CalcuButton");
            Assert.DoesNotContain("[MessageBox]", said);
            Assert.DoesNotContain("GainLoss", phone.Show());
        }

        [Fact]
        public void AutoPurchaseFollowsTheTradeInTaxSetting()
        {
            // Deducted: (20000 - 4000) * 1.05 = 16800 financed; not deducted: 20000 * 1.05 - 4000 = 17000; 12% over 12 months.
            var phone = Open("Auto Loan Calculator");
            phone.Do("type VehiclePriceInput 20000", "type SalesTaxInput 5", "type TradeInValueInput 4000", "type InterestRateInput 12", "type LoanTermInput 12", "tap CalcuButton");
            string screen = phone.Show();
            // The payment is 16,800 × 1% / (1 − 1.01^−12) ≈ 1,492.66, and 12 of them total
            // 17,911.92. The sales tax of 800 is 5% of 16,000.
            Assert.Contains("MonthlyPaymentResult: $1,492.66", screen);
            Assert.Contains("SalesTaxResult: $800.00", screen);
            Assert.Contains("AmountFinancedResult: $16,800.00", screen);
            Assert.Contains("TotalPaymentResult: $17,911.92", screen);
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("[Email] Subject: Auto Loan Calculation from Financial Calculators", mail);
            Assert.Contains("Monthly payment: $1,492.66\nSales Tax: $800.00\nAmount Financed: $16,800.00", mail);

            phone.Do("tap TaxBreakButton");
            Assert.Contains("(x) Deduct trade-in value", phone.Show());
            // Cancel discards the radio choice. The financed amount stays 16,800 and no
            // TAX_DEDUCTION setting is written.
            phone.Do("tap noTaxDeductionRadioButton", "tap CancelButton", "tap CalcuButton");
            Assert.Contains("AmountFinancedResult: $16,800.00", phone.Show());
            Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("TAX_DEDUCTION"));

            // OK stores "NO" under TAX_DEDUCTION in the application settings, and the next
            // calculation taxes the full price.
            phone.Do("tap TaxBreakButton", "tap noTaxDeductionRadioButton", "tap OKButton", "tap CalcuButton");
            Assert.Equal("NO", IsolatedStorageSettings.ApplicationSettings["TAX_DEDUCTION"]);
            screen = phone.Show();
            // The tax is 5% of the full 20,000, which is 1,000. The loan is 17,000, so the payment
            // scales to 1,492.66 × 17,000 / 16,800 ≈ 1,510.43, and 12 payments total 18,125.16.
            Assert.Contains("MonthlyPaymentResult: $1,510.43", screen);
            Assert.Contains("SalesTaxResult: $1,000.00", screen);
            Assert.Contains("AmountFinancedResult: $17,000.00", screen);
            Assert.Contains("TotalPaymentResult: $18,125.16", screen);

            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Contains("VehiclePriceInput: []", screen);
            Assert.Contains("MonthlyPaymentResult: \n", screen);
            Assert.DoesNotContain("Monthly Payment: ", screen);
        }

        [Fact]
        public void AutoLeaseOfTwentyThousandWithTwelveThousandLeft()
        {
            // (20000 - 12000) / 36 = 222.22 depreciation; (20000 + 12000) * 6 / 2400 = 80 fee; 5% tax on 302.22.
            var phone = Open("Auto Loan Calculator");
            phone.Do("type VehicleFinalPriceInput 20000", "type LeaseSalesTaxInput 5", "type LeaseInterestRateInput 6", "type LeaseLoanTermInput 36", "type LeaseResidualValueInput 12000", "tap LeaseCalcuButton");
            string screen = phone.Show();
            Assert.Contains("LeasePriceResult: $20,000.00", screen);
            Assert.Contains("MonthlyDepreciationFeeResult: $222.22", screen);
            Assert.Contains("MonthlyLeaseFeeResult: $80.00", screen);
            Assert.Contains("MonthlyTaxResult: $15.11", screen);
            // 6 / 2400 is the monthly factor 0.0025 applied to price plus residual. The total is
            // 222.22 + 80.00 + 15.11 = 317.33.
            Assert.Contains("TotalMonthlyPaymentResult: $317.33", screen);
            string mail = phone.Do("tap LeaseEmailButton");
            Assert.Contains("[Email] Subject: Auto Lease Calculation from Financial Calculators", mail);
            Assert.Contains("Total Monthly Payment: $317.33", mail);
            phone.Do("tap LeaseResetButton");
            screen = phone.Show();
            Assert.Contains("VehicleFinalPriceInput: []", screen);
            Assert.Contains("LeasePriceResult: \n", screen);
            Assert.DoesNotContain("Lease Amount: ", screen);
            // After the lease reset, the lease email button is no longer on screen along with the
            // results.
            Assert.DoesNotContain("LeaseEmailButton", screen);
        }

        [Fact]
        public void AutoLoanAlertsOnBadNumbersAndIgnoresZeroTerms()
        {
            var phone = Open("Auto Loan Calculator");
            // "1..2" fails to parse for both the purchase and the lease price, so each form raises
            // the same alert.
            Assert.Contains(BadNumber, phone.Do("type VehiclePriceInput 1..2", "type LoanTermInput 12", "tap CalcuButton"));
            Assert.Contains(BadNumber, phone.Do("type VehicleFinalPriceInput 1..2", "type LeaseLoanTermInput 36", "tap LeaseCalcuButton"));
            // A term of 0 in either form produces no alert, and both result fields stay blank.
            string said = phone.Do("clear VehiclePriceInput", "type VehiclePriceInput 20000", "clear LoanTermInput", "type LoanTermInput 0", "tap CalcuButton",
                "clear VehicleFinalPriceInput", "type VehicleFinalPriceInput 20000", "clear LeaseLoanTermInput", "type LeaseLoanTermInput 0", "tap LeaseCalcuButton");
            Assert.DoesNotContain("[MessageBox]", said);
            string screen = phone.Show();
            Assert.Contains("MonthlyPaymentResult: \n", screen);
            Assert.Contains("LeasePriceResult: \n", screen);
        }

        [Fact]
        public void CreditCardMinimumPaysOffAndListsAMonthARow()
        {
            // 5% of 100 < 50: pays 50 (1.00 interest) leaving 51, 50 (0.51) leaving 1.51, then 1.51 and its 0.02.
            var phone = Open("Credit Card Minimum Payment");
            phone.Do("type CreditCardBalanceInput 100", "type AnnualInterestRateInput 12", "select lpkMinimumPercentage 10", "select lpkMinimumAmount 8", "tap CalcuButton");
            string screen = phone.Show();
            Assert.Contains("PayoffMonthResult: 3", screen);
            Assert.Contains("TotalInterestResult: $1.53", screen);
            // The interest is 1.00 + 0.51 + 0.02 = 1.53, and the total paid is the balance plus
            // that interest, 101.53.
            Assert.Contains("TotalPaymentResult: $101.53", screen);
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("[Email] Subject: Credit Card Minimum Payment Calculation from Financial Calculators", mail);
            Assert.Contains("Pay off months: 3\nTotal Interest: $1.53\nTotal Payment: $101.53", mail);

            phone.Do("tap AmortizationButton");
            string[] rows = Phone.Rows(phone.Show());
            Assert.Equal(3, rows.Length);
            Assert.EndsWith("1 | $50.00 | $1.00 | $49.00 | $51.00", rows[0]);
            Assert.EndsWith("2 | $50.00 | $0.51 | $49.49 | $1.51", rows[1]);
            // The last payment is not the minimum. It is the remaining 1.51 plus its 1% interest,
            // rounded to 0.02, and it brings the balance to zero.
            Assert.EndsWith("3 | $1.53 | $0.02 | $1.51 | $0.00", rows[2]);

            phone.Do("back", "tap ResetButton");
            screen = phone.Show();
            Assert.Contains("CreditCardBalanceInput: []", screen);
            // Reset also returns the percentage picker to its first entry.
            Assert.Contains("lpkMinimumPercentage: selected 0", screen);
            Assert.DoesNotContain("PayoffMonth", screen);
        }

        [Fact]
        public void CreditCardMinimumAlertsOnABadNumberAndOnAPaymentBelowTheInterest()
        {
            // 2.0% of the balance a month does not cover 30% a year (2.5% a month).
            var phone = Open("Credit Card Minimum Payment");
            Assert.Contains(BadNumber, phone.Do("type CreditCardBalanceInput 1..5", "tap CalcuButton"));
            string said = phone.Do("clear CreditCardBalanceInput", "type CreditCardBalanceInput 10000", "type AnnualInterestRateInput 30", "select lpkMinimumPercentage 2", "tap CalcuButton");
            // When the payment cannot cover the interest, a specific alert replaces the results,
            // and the calculator does not loop forever.
            Assert.Contains("[MessageBox] Alert: The minimum payment does not cover the interest", said);
            Assert.DoesNotContain("PayoffMonth", phone.Show());

            // After a good calculation the table of an option that does not cover the interest is empty.
            phone.Do("select lpkMinimumPercentage 0", "tap CalcuButton", "select lpkMinimumPercentage 2", "tap CalcuButton", "tap AmortizationButton");
            Assert.Empty(Phone.Rows(phone.Show()));
            // Amortization re-reads the balance and alerts on a bad number, just as Calculate
            // does.
            Assert.Contains(BadNumber, phone.Do("back", "clear CreditCardBalanceInput", "type CreditCardBalanceInput 1..5", "tap AmortizationButton"));
        }

        [Fact]
        public void DiscountTwentyPercentOffThenMarkupWithTax()
        {
            var phone = Open("Discount and Tax Calculator");
            phone.Do("type PriceInput 100", "type PercentOffInput 20", "type SalesTaxInput 8", "tap CalcuButton");
            string screen = phone.Show();
            // 20% off 100 leaves 80, taxed at 8% = 6.40, for a total of 86.40. The savings of
            // 21.60 are measured against the taxed full price, 108 − 86.40.
            Assert.Contains("SavingsResult: $21.60", screen);
            Assert.Contains("TaxResult: $6.40", screen);
            Assert.Contains("TotalPaymentResult: $86.40", screen);
            phone.Do("tap markupRadioButton");
            screen = phone.Show();
            Assert.Contains("SavingsLabel: More to pay: ", screen);
            Assert.Contains("SavingsResult: $21.60", screen);
            Assert.Contains("TaxResult: $9.60", screen);
            // As a markup the price becomes 120, taxed at 9.60 for 129.60. That is 21.60 more than
            // 108, and the label changes to "More to pay".
            Assert.Contains("TotalPaymentResult: $129.60", screen);
            phone.Do("tap ResetButton");
            screen = phone.Show();
            Assert.Contains("(x) Discount", screen);
            Assert.Contains("PriceInput: []", screen);
            Assert.DoesNotContain("SavingsResult", screen);
        }

        [Fact]
        public void DiscountAlertsOnABadNumber()
        {
            var phone = Open("Discount and Tax Calculator");
            Assert.Contains(BadNumber, phone.Do("type PriceInput 1..2", "tap CalcuButton"));
        }

        [Fact]
        public void IrrNpvOfRowsTypedDeletedAndAdded()
        {
            // {-1300, 380, 800, 830} at 8%: NPV = -1300 + 380/1.08 + 800/1.08^2 + 830/1.08^3 = 396.60; IRR = 22.269%.
            var phone = Open("IRR NPV Calculator");
            phone.Do("type lstCashFlow#0/0 -1300", "type lstCashFlow#1/0 40", "type lstCashFlow#2/0 380", "type lstCashFlow#3/0 800",
                     "type lstCashFlow#4/0 830", "tap lstCashFlow#1/1");
            string[] rows = Phone.Rows(phone.Show());
            Assert.Equal(5, rows.Length);
            // Deleting row 1 removes its 40 and renumbers the labels, so the 380 now shows as Cash
            // Flow 1.
            Assert.EndsWith("Cash Flow 1 | [380] | (Delete)", rows[1]);
            phone.Do("tap AddRowButton");
            rows = Phone.Rows(phone.Show());
            Assert.Equal(6, rows.Length);
            // Add Row appends an empty row labelled after the current last index.
            Assert.EndsWith("Cash Flow 5 | [] | (Delete)", rows[5]);

            phone.Do("type DiscountRateInput 8", "tap CalcuButton");
            string screen = phone.Show();
            // 380/1.08 + 800/1.1664 + 830/1.259712 ≈ 351.85 + 685.87 + 658.88 = 1,696.60, and less
            // 1,300 this gives 396.60.
            Assert.Contains("NPVResult: $396.60", screen);
            Assert.Contains("IRRResult: 22.269%", screen);
            string mail = phone.Do("tap EmailButton");
            Assert.Contains("[Email] Subject: IRR NPV Calculation from Financial Calculators", mail);
            Assert.Contains("Discount Rate: 8%\nCash Flow 0: -$1,300.00\nCash Flow 1: $380.00\nCash Flow 2: $800.00\nCash Flow 3: $830.00", mail);
            Assert.Contains("Internal Return Rate (IRR): 22.269%\nNet Present Value (NPV): $396.60", mail);
            Assert.Contains("[MessageBox] Note: IRR is not related to the Discount Rate.", phone.Do("tap NoteButton"));
            phone.Do("tap ResetButton");
            screen = phone.Show();
            // Reset clears the results but keeps all six cash-flow rows.
            Assert.Equal(6, Phone.Rows(screen).Length);
            Assert.DoesNotContain("NPVResult", screen);
        }

        [Fact]
        public void IrrIsLeftAloneWhenTheFirstFlowIsNotNegative()
        {
            var phone = Open("IRR NPV Calculator");
            phone.Do("type lstCashFlow#0/0 -100", "type lstCashFlow#1/0 50", "type lstCashFlow#2/0 60", "type DiscountRateInput 10", "tap CalcuButton");
            // 50x + 60x² = 100 with x = 1/(1 + r) gives x ≈ 0.9399, so r ≈ 6.394%.
            Assert.Contains("IRRResult: 6.394%", phone.Show());
            phone.Do("clear lstCashFlow#0/0", "type lstCashFlow#0/0 100", "tap CalcuButton");
            string screen = phone.Show();
            // With every flow positive, NPV is 100 + 50/1.1 + 60/1.21 ≈ 195.04. There is no sign
            // change, so the IRR field is left blank.
            Assert.Contains("NPVResult: $195.04", screen);
            Assert.Contains("IRRResult: \n", screen);
        }

        [Fact]
        public void IrrNpvAlertsOnABadRateOrFlowAndAddsUpNoRows()
        {
            var phone = Open("IRR NPV Calculator");
            Assert.Contains(BadNumber, phone.Do("type lstCashFlow#0/0 100", "type DiscountRateInput 1.2.3", "tap CalcuButton"));
            Assert.Contains(BadNumber, phone.Do("clear DiscountRateInput", "type lstCashFlow#1/0 5.0.", "tap CalcuButton"));
            // Six deletes of the first row remove the rows holding 100 and "5.0.". The sum over
            // what remains comes to $0.00.
            phone.Do("tap lstCashFlow#0/1", "tap lstCashFlow#0/1", "tap lstCashFlow#0/1", "tap lstCashFlow#0/1", "tap lstCashFlow#0/1", "tap lstCashFlow#0/1", "tap CalcuButton");
            Assert.Contains("NPVResult: $0.00", phone.Show());
        }
    }
}
