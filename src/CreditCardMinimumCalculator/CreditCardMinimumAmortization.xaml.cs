/*
 * Builds a month-by-month payoff table for a card balance from query-string values and binds it to
 * the list. Each loop pass works out the month's payment, splits it into interest and principal,
 * lowers the running balance and adds a formatted row. The loop ends when the balance reaches zero
 * or when a payment no longer covers the interest.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace FinancialCalculators.CreditCardMinimumCalculator
{
    public partial class CreditCardMinimumAmortization : PhoneApplicationPage
    {
        // Constructor
        public CreditCardMinimumAmortization()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The indexer throws if any of these four keys is missing; the three numeric values go
            // straight to double.Parse, so they must be numeric text.
            String strLA = NavigationContext.QueryString["loanAmount"];
            String strIP = NavigationContext.QueryString["interestRate"];
            String strMinA = NavigationContext.QueryString["minAmount"];
            String strMinP = NavigationContext.QueryString["minPercent"];

            double balance = double.Parse(strLA);
            double interestRate = double.Parse(strIP);
            double minAmount = double.Parse(strMinA);
            double pay = 0;

            double newBalance = balance;
            int i = 1;
            
            ObservableCollection<LoanItem> calcItems = new ObservableCollection<LoanItem>();

            // Runs until the balance reaches zero. A payment that does not exceed the monthly
            // interest never lowers the balance, so the table stops there.
            while (newBalance > 0)
            {
                // A "1%" or "2%" option pays the month's interest plus that share of the balance.
                // Example: a balance of 1000 at 18% with "2%" gives 15 + 20 = 35.
                if (strMinP.IndexOf("1%") != -1)
                {
                    pay = newBalance * (interestRate / 12) / 100 + newBalance * 1 / 100;
                } else if (strMinP.IndexOf("2%") != -1)
                {
                    pay = newBalance * (interestRate / 12) / 100 + newBalance * 2 / 100;
                } else
                {
                    // Any other option is read as a plain percent of the balance. The stripped
                    // text stays in strMinP for later months, and an empty value parses as 0.
                    strMinP = strMinP.Replace("%", "");
                    double p = double.Parse(Util.utlStrNum(strMinP));
                    pay = newBalance * p / 100;
                }
                // The fixed minimum acts as a floor. Continuing the example, with minAmount 25 the
                // payment stays 35, leaving principal 20 and a new balance of 980.
                if (minAmount > pay) pay = minAmount;
                double interest = newBalance * interestRate / 100 / 12;
                double principal = pay - interest;
                if (principal <= 0) break;
                // In the final month the balance plus interest is below the payment, so the
                // payment is capped at both and the balance set to zero.
                if ((interest + newBalance) < pay)
                {
                    pay = newBalance + interest;
                    principal = pay - interest;
                    newBalance = 0;
                }
                else
                {
                    newBalance = newBalance - principal;                  
                }
                if (newBalance < 0)
                {
                    newBalance = 0;
                }

                String colors = "#393939";
		        // The light theme shows this resource as Visible and gets the pale row color. Odd
		        // rows take the color and even rows stay transparent, since i/2*2 equals i only
		        // for even i.
		        Visibility vB = (Visibility)Resources["PhoneLightThemeVisibility"];
		        if(Visibility.Visible == vB){
		        	colors = "#FCF6CF";
		        }
                calcItems.Add(new LoanItem()
                {
                    num = i + "",
                    payment = String.Format("{0:C}", pay),
                    interest = String.Format("{0:C}", interest),
                    principal = String.Format("{0:C}", principal),
                    balance = String.Format("{0:C}", newBalance),
                    color = i / 2 * 2 == i ? "Transparent" : colors,
                });
                i++;
            }

            lstAmortization.ItemsSource = calcItems;
        }
    }
}
