/*
 * Builds a month-by-month table of balance and interest earned on a principal with monthly
 * deposits, using query-string values, and binds it to the list. Each row first takes the
 * monthly-compounding balance, then replaces it when the compounding method names another scheme.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace FinancialCalculators.InterestCalculator
{
    public partial class InterestTable : PhoneApplicationPage
    {
        // Constructor
        public InterestTable()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String strPa = NavigationContext.QueryString["principalAmount"];
            String strIr = NavigationContext.QueryString["interestRate"];
            String strP = NavigationContext.QueryString["period"];
            String strMAD = NavigationContext.QueryString["monthlyDeposit"];
            String strCM = NavigationContext.QueryString["compoundingMethod"];

            // A blank amount, deposit or rate parses as 0 through utlStrNum.
            double pa = Double.Parse(Util.utlStrNum(strPa));
            double mad = Double.Parse(Util.utlStrNum(strMAD));
            // An empty period means zero rows; a part month gives no row.
            int p = (int)Double.Parse((strP == null || "".Equals(strP))?"0":strP);
            double ir = Double.Parse(Util.utlStrNum(strIr));

            ObservableCollection<InterestTableItem> calcItems = new ObservableCollection<InterestTableItem>();

            // The default case compounds monthly. Balance = pa(1+b)^x + mad((1+b)^x-1)/b with b =
            // ir/1200. Example: pa 1000, ir 12, mad 0, x 12 gives 1126.83. A zero rate makes b
            // zero, so the balance is then the principal plus the deposits.
            for (int  i= 1; i <= p; i++)
            {
                double x = i;
                double b = ir / 12 / 100;
                double r = pa * Math.Pow(1 + b, x) + mad * (Math.Pow(1 + b, x) - 1) / b;
                // Daily compounding counts in days: month x becomes x/12*365 days, and the monthly
                // deposit is spread as a daily deposit of mad*12/365.
                if ("Daily".Equals(strCM))
                {
                    b = ir / 365 / 100;  
                    r = pa * Math.Pow(1 + b, x/12*365) + mad * (12d/365d)*(Math.Pow(1 + b, x/12*365) - 1) / b;
                } 
                // Quarterly and semiannual compounding use x/3 and x/6 periods, with 3 and 6
                // months of deposits per period; annual uses x/12 with 12. Example: month 6 under
                // quarterly compounding is two periods.
                if ("Quarterly".Equals(strCM))
                {
                    b = ir / 4 / 100;
                    r = pa * Math.Pow(1 + b, x/3) + mad *3* (Math.Pow(1 + b, x/3) - 1) / b;
                } 
                if ("Semiannually".Equals(strCM))
                {
                    b = ir / 2 / 100;
                    r = pa * Math.Pow(1 + b, x/6) + mad *6* (Math.Pow(1 + b, x/6) - 1) / b;
                } 
                if ("Annually".Equals(strCM))
                {
                    b = ir / 100;
                    r = pa * Math.Pow(1 + b, x/12) + mad * 12* (Math.Pow(1 + b, x/12) - 1) / b;
                }
                if ("No Compound".Equals(strCM))
                {
                    // Simple interest applies to the principal only, and deposits earn nothing.
                    // Example: 1000 at 12% after 6 months gives 1060.
                    r = pa * (1 + x / 12 * ir / 100) + mad * x;
                }
                if (ir == 0) r = pa + mad * x;

                // Interest earned is the balance less the principal and all deposits so far;
                // 1126.83 - 1000 - 0 gives 126.83.
                double inter = r - pa - mad * x;
        	
		        String colors = "#393939";
		        // The light theme gets the pale color. Odd months are tinted and even months are
		        // transparent.
		        Visibility vB = (Visibility)Resources["PhoneLightThemeVisibility"];
		        if(Visibility.Visible == vB){
		        	colors = "#FCF6CF";
		        }
		        calcItems.Add(new InterestTableItem() { 
		        	month = i+"",
                    color = i/2*2==i ? "Transparent":colors,
                    interest = String.Format("{0:C}", inter), 
                    balance = String.Format("{0:C}", r)});
            }
            lstInterestTable.ItemsSource = calcItems;
        }
    }
}
