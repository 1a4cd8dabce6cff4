/*
 * Builds the month-by-month repayment table from loan details passed in the query string when the
 * page is navigated to. Util.calcLoan gives the base monthly payment, which any extra monthly
 * amount raises. Each month splits that payment into interest and principal on the running
 * balance. The shown payment also adds a twelfth of yearly property tax and insurance, plus
 * mortgage insurance while the balance is at least 80% of the property price. Rows become LoanItem
 * objects with currency-formatted text and alternating backgrounds, and the loop stops once the
 * balance rounds to zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace FinancialCalculators
{
    public partial class AmortizationTable : PhoneApplicationPage
    {
        public AmortizationTable()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The indexer is used for every key, so all eight must be present in the query string,
            // even when their value is empty.
            string loanAmount = NavigationContext.QueryString["loanAmount"];
            string interestRate = NavigationContext.QueryString["interestRate"];
            string loanPeriod = NavigationContext.QueryString["loanPeriod"];
            string extraMonthly = NavigationContext.QueryString["extraMonthly"];
            string insurance = NavigationContext.QueryString["insurance"];
            string propertyTax = NavigationContext.QueryString["propertyTax"];
            string propertyPrice = NavigationContext.QueryString["propertyPrice"];
            string pmi = NavigationContext.QueryString["pmi"];

            System.Collections.ObjectModel.ObservableCollection<LoanItem> tableData = new
System.Collections.ObjectModel.ObservableCollection<LoanItem>();
            Double LoanAmount = Double.Parse(loanAmount);
            Double InterestRate = Double.Parse(interestRate);
            int LoanPeriod = Int32.Parse(loanPeriod);
            Double loan = Util.calcLoan(LoanAmount, InterestRate, LoanPeriod);
            if (extraMonthly != null && !"".Equals(extraMonthly))
            {
                loan += Double.Parse(extraMonthly);
            }
            Double theBalance = LoanAmount;
            for (int month = 1; month <= LoanPeriod; month++)
            {
                // The payment is capped at the balance plus one month's interest; 100 left at 12%
                // a year caps it at 101.
                if (loan > theBalance * (1 + InterestRate / 100 / 12))
                    loan = theBalance * (1 + InterestRate / 100 / 12);

                Double paymentInitial = loan;
                if (propertyTax != null && !"".Equals(propertyTax))
                {
                    Double thePropertyTax = Double.Parse(propertyTax);
                    paymentInitial += thePropertyTax / 12.0;
                }
                if (insurance != null && !"".Equals(insurance))
                {
                    Double theInsurance = Double.Parse(insurance);
                    paymentInitial += theInsurance / 12.0;
                }

                if (pmi != null && !"".Equals(pmi) && propertyPrice != null && !"".Equals(propertyPrice))
                {
                    Double thePropertyPrice = Double.Parse(propertyPrice);
                    
                    // PMI applies while the balance-to-price ratio is 0.8 or more and is a yearly
                    // percentage of the original loan amount, so 0.5% on 200000 adds about 83.33 a
                    // month.
                    if (theBalance / thePropertyPrice >= 0.8)
                    {
                        Double thePMI = Double.Parse(pmi);
                        paymentInitial += (thePMI / 100) * LoanAmount / 12;
                    }
                }

                // calculate the interest
                Double interest = theBalance * InterestRate / 100 / 12;
                // Principal comes from the loan payment alone; tax, insurance and PMI only raise
                // the shown payment.
                Double principal = loan - interest;
                theBalance -= principal;
                // The final scheduled month and any overshoot below zero both show a zero balance.
                if (month == LoanPeriod || theBalance<=0)
                    theBalance = 0;
                
                string color = "#393939";
                // The row tint follows the phone theme: a light shade on the light theme, a dark
                // grey otherwise.
                System.Windows.Visibility visibility = (System.Windows.Visibility)Resources["PhoneLightThemeVisibility"];
                if (visibility == Visibility.Visible)
                {
                    color = "#FCF6CF";
                }
                // (month / 2) * 2 == month holds for even months, which get a transparent
                // background and so produce alternate banding.
                tableData.Add(new LoanItem { num = ""+month, payment = string.Format("{0:C}",paymentInitial),
                    interest = string.Format("{0:C}",interest), principal = string.Format("{0:C}",principal), 
                    balance = string.Format("{0:C}",theBalance) ,
                    color=(month / 2) * 2 == month ? "Transparent" : color });

                // Extra payments can clear the loan before LoanPeriod; because of rounding, a
                // balance under 0.5 also ends the table.
                if (Math.Round(theBalance) <= 0)
                    break;

            }

            this.lstAmortization.ItemsSource = tableData;
        }
    }
}
