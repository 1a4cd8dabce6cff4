/*
 * Computes the maturity value and the interest earned on a principal plus fixed monthly deposits
 * over a number of months, under one of six compounding choices picked from a list. The
 * constructor fills the picker and hides the results and the email and table buttons. Calculate,
 * run from the Calculate button, parses the four text boxes and picks a formula by the chosen
 * compounding name. It then writes currency results and stores the email text in myBodyText. The
 * email button sends that stored text, and the table button passes the current raw inputs to the
 * interest table page as query parameters. Reset reloads this page with a Reset flag.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using Microsoft.Advertising.Mobile.UI;

namespace FinancialCalculators.InterestCalculator
{
    public partial class InterestCalculator : PhoneApplicationPage
    {
        private string myBodyText = ""; // placeholder for email message body text
        /// <summary>
        /// Both Calculate and the table button look up the chosen name with
        /// ElementAt(SelectedIndex), so this list's order is what maps a picker position to a
        /// compounding formula.
        /// </summary>
        private List<ListItem> source = new List<ListItem>();

        public InterestCalculator()
        {
            InitializeComponent();

            source.Add(new ListItem { item = "Daily" });
            source.Add(new ListItem { item = "Monthly" });
            source.Add(new ListItem { item = "Quarterly" });
            source.Add(new ListItem { item = "Semiannually" });
            source.Add(new ListItem { item = "Annually" });
            source.Add(new ListItem { item = "No Compound" });

            lpkCompounding.ItemsSource = source;
            lpkCompounding.SelectedIndex = 1; // Monthly

            // Set the visibility of some widgets
            this.EmailButton.Visibility = Visibility.Collapsed;
            this.InterestTableButton.Visibility = Visibility.Collapsed;

            // The result labels stay hidden until the first Calculate; from then on they stay
            // visible, even after a failed parse.
            this.InterestAmount.Visibility = Visibility.Collapsed;
            this.InterestAmountResult.Visibility = Visibility.Collapsed;

            this.MaturityValue.Visibility = Visibility.Collapsed;
            this.MaturityValueResult.Visibility = Visibility.Collapsed;
        }

        // restrict user input string to numbers
        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the digit keys, key code 190 and backspace (8) get through; every other key is
            // marked handled and dropped.
            if ((e.PlatformKeyCode == 8) || (e.PlatformKeyCode == 190) || ((e.PlatformKeyCode >= 48) && (e.PlatformKeyCode <= 57)))
                e.Handled = false;
            else
                e.Handled = true;
        }

        //Email Button
        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            // The body is whatever the last successful Calculate stored; a later edit to the
            // inputs without recalculating is not reflected in it.
            EmailComposeTask email = new EmailComposeTask();
            email.Subject = "Compound Interest Calculation from Financial Calculators";
            email.Body = myBodyText;
            email.Show();
        }

        //See Interest Table Button
        private void InterestTableButton_Click(object sender, RoutedEventArgs e)
        {
            // The inputs are read again from the text boxes here and are not parsed, so the table
            // gets the current text even if it was edited after the last calculation.
            String principalAmount = Util.utlStrNum(PrincipalAmountInput.Text);
            String interestRate = Util.utlStrNum(AnnualInterestRateInput.Text);
            String period = Util.utlStrNum(PeriodInput.Text);
            String monthlyDeposit = Util.utlStrNum(MonthlyDepositInput.Text);
            String compoundingMethod = source.ElementAt(lpkCompounding.SelectedIndex).item;

            NavigationService.Navigate(new Uri(String.Format("/InterestCalculator/InterestTable.xaml?principalAmount={0}&interestRate={1}&period={2}&monthlyDeposit={3}&compoundingMethod={4}", principalAmount, interestRate, period, monthlyDeposit, compoundingMethod), UriKind.Relative));
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri(NavigationService.Source+"?Reset=true", UriKind.Relative));
        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void Calculate()
        {
            // Set the visibility of some widgets
            this.EmailButton.Visibility = Visibility.Visible;
            this.InterestTableButton.Visibility = Visibility.Visible;

            this.InterestAmount.Visibility = Visibility.Visible;
            this.InterestAmountResult.Visibility = Visibility.Visible;

            this.MaturityValue.Visibility = Visibility.Visible;
            this.MaturityValueResult.Visibility = Visibility.Visible;

            // Results are shown before parsing, so after a parse failure the labels stay visible
            // with the previous text; the table and email buttons are hidden again.
            try
            {
                // Monthly_Interest_Rate is reused as the rate per compounding period in each
                // branch, not only for monthly compounding.
                double Principal_Amount, Monthly_Deposit, Interest_Amount, Period, Annual_Interest_Rate, Monthly_Interest_Rate, Maturity_Value;

                // If a string handed to double.Parse is not a number, it throws and control jumps
                // straight to the catch, so nothing below runs and the old result text and body
                // remain.
                Principal_Amount = double.Parse(Util.utlStrNum(PrincipalAmountInput.Text));
                Monthly_Deposit = double.Parse(Util.utlStrNum(MonthlyDepositInput.Text));
                Period = double.Parse(Util.utlStrNum(PeriodInput.Text));
                Annual_Interest_Rate = double.Parse(Util.utlStrNum(AnnualInterestRateInput.Text));
                // For example, 12 percent a year gives 12 / 12 / 100 = 0.01 per month; 1000 over
                // 12 months then grows to 1000 × 1.01^12 ≈ 1126.83.
                Monthly_Interest_Rate = Annual_Interest_Rate / 12 / 100;

                // A SelectedIndex outside the list makes ElementAt throw, which is also caught
                // below.
                string Compounding_String = source.ElementAt(lpkCompounding.SelectedIndex).item;

                // Monthly compounding is the default result; each branch below replaces it when
                // another method is picked. A zero rate divides by zero in these formulas, so it
                // takes the principal plus the deposits below.
                Maturity_Value = Principal_Amount * Math.Pow((1 + Monthly_Interest_Rate), Period) + Monthly_Deposit * (Math.Pow((1 + Monthly_Interest_Rate), Period) - 1) / Monthly_Interest_Rate;

                // The months are converted to days (Period / 12 × 365), and the monthly deposit is
                // spread as a daily amount of Monthly_Deposit × 12 / 365.
                if ("Daily".Equals(Compounding_String))
                {
                    Monthly_Interest_Rate = Annual_Interest_Rate / 365 / 100;
                    Maturity_Value = Principal_Amount
                        * Math.Pow((1 + Monthly_Interest_Rate), Period / 12 * 365)
                        + Monthly_Deposit * 12 / 365
                        * (Math.Pow((1 + Monthly_Interest_Rate), Period / 12 * 365) - 1)
                        / Monthly_Interest_Rate;
                }

                // With 12 percent and 12 months, the quarter rate is 0.03 over 4 quarters, so 1000
                // grows to 1000 × 1.03^4 ≈ 1125.51. Each quarter adds three monthly deposits; a
                // period not divisible by 3 gives a fractional exponent.
                if ("Quarterly".Equals(Compounding_String))
                {
                    Monthly_Interest_Rate = Annual_Interest_Rate / 4 / 100;
                    Maturity_Value = Principal_Amount * Math.Pow((1 + Monthly_Interest_Rate), Period / 3)
                        + Monthly_Deposit * 3
                        * (Math.Pow((1 + Monthly_Interest_Rate), Period / 3) - 1)
                        / Monthly_Interest_Rate;
                }

                // Half-year rate over Period / 6 half-years, with six monthly deposits added per
                // half-year.
                if ("Semiannually".Equals(Compounding_String))
                {
                    Monthly_Interest_Rate = Annual_Interest_Rate / 2 / 100;
                    Maturity_Value = Principal_Amount * Math.Pow((1 + Monthly_Interest_Rate), Period / 6)
                        +  Monthly_Deposit * 6
                        * (Math.Pow((1 + Monthly_Interest_Rate), Period / 6) - 1)
                        / Monthly_Interest_Rate;
                }

                // The full annual rate is applied over Period / 12 years, with twelve deposits per
                // year.
                if ("Annually".Equals(Compounding_String))
                {
                    Monthly_Interest_Rate = (Annual_Interest_Rate / 100);
                    Maturity_Value = Principal_Amount * Math.Pow((1 + Monthly_Interest_Rate), Period / 12)
                        + Monthly_Deposit * 12
                        * (Math.Pow((1 + Monthly_Interest_Rate), Period / 12) - 1)
                        / Monthly_Interest_Rate;
                }

                // Simple interest on the principal only; the deposits earn nothing. With 1000, 12
                // percent, 12 months and a deposit of 100, this gives 1000 × 1.12 + 1200 = 2320.
                if ("No Compound".Equals(Compounding_String))
                {
                    Maturity_Value = Principal_Amount * (1 + Period / 12 * Annual_Interest_Rate / 100) + Monthly_Deposit * Period;
                }

                // This check comes after every branch, so it overrides whichever formula ran and
                // keeps a zero rate from reaching the divisions.
                if (Annual_Interest_Rate == 0) Maturity_Value = Principal_Amount + Monthly_Deposit * Period;

                // Set Values
                Interest_Amount = Maturity_Value - Principal_Amount - Monthly_Deposit * Period;
                // The interest is the maturity value minus the principal and all deposits
                // (Monthly_Deposit × Period). {0:C} formats it in the current culture's currency.
                InterestAmountResult.Text = String.Format("{0:C}", Interest_Amount);
                MaturityValueResult.Text = String.Format("{0:C}", Maturity_Value);

                // The money amounts are the parsed values, but the period and rate are copied as
                // the raw text typed by the user.
                myBodyText = "Principal Amount: " + String.Format("{0:C}", Principal_Amount) + "\n";
                myBodyText += "Monthly Deposit: " + String.Format("{0:C}", Monthly_Deposit) + "\n";
                myBodyText += "Period (month): " + PeriodInput.Text + "\n";
                myBodyText += "Annual Interest Rate: " + AnnualInterestRateInput.Text + "%\n";
                myBodyText += "Compounding: " + Compounding_String + "\n";

                myBodyText += "\nBalance will be: \n\n";
                myBodyText += "Interest Amount: " + InterestAmountResult.Text + "\n";
                myBodyText += "Maturity Value: " + MaturityValueResult.Text + "\n";
            }
            catch (Exception e)
            {
                // myBodyText is left unchanged on failure. Hiding these buttons keeps the previous
                // body and the unparsed inputs out of reach until a later calculation succeeds.
                this.EmailButton.Visibility = Visibility.Collapsed;
                this.InterestTableButton.Visibility = Visibility.Collapsed;
                Debug.WriteLine("Failed! ... \r\n" + e.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert",
                    MessageBoxButton.OK);
            }
        }
    }
}
