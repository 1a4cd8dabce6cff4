/*
 * Projects a retirement balance from current savings, monthly salary, contribution and
 * employer-match percentages, years to retirement and an annual return rate. The text-change
 * handlers and the plus/minus tap handlers all end in Calculate. Calculate re-reads every input
 * box, shows the result as currency and rebuilds the email text kept in myBodyText. The email
 * handler only sends that stored text, and the reset handler navigates back to the page's own URI
 * with a Reset flag.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using System.Windows.Input;

namespace FinancialCalculators.Calculator401k
{
    public partial class Calculator401k : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the email body from the last Calculate run that parsed every input. It stays empty
        /// until such a run happens, even though Calculate reveals the Email button before parsing.
        /// </summary>
        private string myBodyText = "";

        // Constructor
        public Calculator401k()
        {
            InitializeComponent();

            // Result visibility
            ResultLabel.Visibility = Visibility.Collapsed;
            // The first Calculate call makes these visible, whether or not its parsing then
            // succeeds.
            Result.Visibility = Visibility.Collapsed;
            EmailButton.Visibility = Visibility.Collapsed;
            ResetButton.Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// Send Email
        /// </summary>
        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends what Calculate last stored, not a fresh result from the current boxes.
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "Retirement/401k Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }


        /// <summary>
        /// when reset button clicked.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Appends a Reset=true query to the page's current source URI and navigates there.
            // Nothing is cleared in this method itself.
            this.NavigationService.Navigate(new Uri(this.NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        /// <summary>
        /// Setting Handled to true swallows the key, so every key outside the listed codes is
        /// blocked.
        /// </summary>
        private void AmountInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only decimal point, number 0~9 and backspace can be input.
            //8 backspace; 190 decimal point; 48-57 number 0-9; 65~90 letters
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void ContributionAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Steps by 0.5 percentage points through increment, which never goes below 0, and then
            // recalculates.
            ContributionInput.Text = increment(ContributionInput.Text, "0.5", true);
            Calculate();
        }

        private void ContributionMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContributionInput.Text = increment(ContributionInput.Text, "0.5", false);
            Calculate();
        }

        private void ReturnRateMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Return rate and years move by whole units, unlike the 0.5 steps used for
            // contribution and match. A fractional value keeps its fraction, so 2.5 becomes 1.5.
            double returnRate = Double.Parse(Util.utlStrNum(ReturnRateInput.Text));
            returnRate--;
            // Floors at 0, so 0.5 minus 1 gives 0 rather than -0.5. The matching plus handler has
            // no upper limit.
            if (returnRate <= 0) returnRate = 0;
            ReturnRateInput.Text = "" + returnRate;
            Calculate();
        }

        private void ReturnRateAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double returnRate = Double.Parse(Util.utlStrNum(ReturnRateInput.Text));
            returnRate++;
            ReturnRateInput.Text = "" + returnRate;
            Calculate();
        }

        private void YearsUntilRetiredMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double year = Double.Parse(Util.utlStrNum(YearsUntilRetiredInput.Text));
            year--;
            if (year <= 0) year = 0;
            YearsUntilRetiredInput.Text = "" + year;
            Calculate();
        }

        private void YearsUntilRetiredAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            double year = Double.Parse(Util.utlStrNum(YearsUntilRetiredInput.Text));
            year++;
            YearsUntilRetiredInput.Text = "" + year;
            Calculate();
        }

        private void EmployerMatchMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EmployerMatchInput.Text = increment(EmployerMatchInput.Text, "0.5", false);
            Calculate();
        }

        private void EmployerMatchAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EmployerMatchInput.Text = increment(EmployerMatchInput.Text, "0.5", true);
            Calculate();
        }


        private void Calculate()
        {
            //Visibility.
            ResultLabel.Visibility = Visibility.Visible;
            Result.Visibility = Visibility.Visible;
            EmailButton.Visibility = Visibility.Visible;
            ResetButton.Visibility = Visibility.Visible;

            try
            {
                // Input.
                double currentlySaved = Double.Parse(Util.utlStrNum(CurrentlySavedInput.Text));
                double monthlySalary = Double.Parse(Util.utlStrNum(MonthlySalaryInput.Text));
                double contribution = Double.Parse(Util.utlStrNum(ContributionInput.Text));
                double employerMatch = Double.Parse(Util.utlStrNum(EmployerMatchInput.Text));
                double yearsUntilRetired = Double.Parse(Util.utlStrNum(YearsUntilRetiredInput.Text));
                double returnRate = Double.Parse(Util.utlStrNum(ReturnRateInput.Text));

                // Caps the match at the employee's own contribution. With contribution 3 and match
                // 5, only 3 + 3 = 6% of salary goes in each month. The alert appears on every run
                // while this holds, including each keystroke in the savings or salary box.
                if (contribution < employerMatch)
                {
                    employerMatch = contribution;
                    MessageBox.Show("You will not get full match from your employer since your contribution is lower than the employer match.", "Alert", MessageBoxButton.OK);
                }

                // Calculation.
                double ratePerMonth = returnRate / 12 / 100;
                // Turns the annual percentage into a monthly fraction and the years into monthly
                // deposits. For example, 12% over 10 years gives 0.01 per month and 120 payments.
                double numPayments = yearsUntilRetired * 12;
                double monthlyContribution = monthlySalary * (contribution + employerMatch) / 100;
                double amountAtRetirement = 0;

                // A zero rate needs its own branch because the annuity term below divides by
                // ratePerMonth. Without growth, the result is savings plus all deposits.
                if (ratePerMonth == 0)
                {
                    amountAtRetirement = currentlySaved + monthlyContribution * numPayments;
                }
                else
                {
                    // Applies the future value with monthly compounding: savings grow by (1+r)^n,
                    // and end-of-month deposits add PMT·((1+r)^n−1)/r. For example, 0 saved, 300 a
                    // month, r = 0.01 and n = 120 give 300 × 230.04 ≈ 69,012.
                    amountAtRetirement = currentlySaved * Math.Pow(1 + ratePerMonth, numPayments) + monthlyContribution * (Math.Pow(1 + ratePerMonth, numPayments) - 1) / ratePerMonth;
                }


                Result.Text = string.Format("{0:C}", amountAtRetirement);

                myBodyText = "Currently Saved: " + string.Format("{0:C}", currentlySaved) + "\n";
                myBodyText = myBodyText +"Monthly Salary: " + string.Format("{0:C}", monthlySalary) + "\n";
                // Copies the box text as typed, so the email shows the entered employer match, not
                // the capped value used in the sum.
                myBodyText = myBodyText +"Contribution: " + ContributionInput.Text + "%\n";
                myBodyText = myBodyText + "Employer Match: " + EmployerMatchInput.Text + "%\n";
                myBodyText = myBodyText + "Return Rate: " + ReturnRateInput.Text + "%\n";
                myBodyText = myBodyText + "Years Until Retire: " + YearsUntilRetiredInput.Text + "\n";
                myBodyText += "\nReturn on Retirement: \n\n";
                myBodyText = myBodyText + "Amount at Retirement: " + Result.Text + "\n";
            }
            catch (Exception e)
            {
                // On a parse failure the result text and email body keep their previous values,
                // and no message is shown.
                Debug.WriteLine("Failed! ... \r\n" + e);
            }
        }



        private void CurrentlySavedInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            Calculate();
        }

        private void MonthlySalaryInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            Calculate();
        }

        /// <summary>
        /// Parses num with float.Parse, not Util.utlStrNum. A null or empty num counts as 0, and a
        /// null or empty step as 0.5. The value moves by the step and is clamped below at 0, so
        /// "0.3" decreased gives "0" and "1" increased gives "1.5".
        /// </summary>
        private string increment(string num, string step, bool isIncrease)
        {
            float original = 0;
            float increment = 0.5f;
            if (num != null && !"".Equals(num))
            {
                original = float.Parse(num);
            }
            if (step != null && !"".Equals(step))
            {
                increment = float.Parse(step);
            }

            if (isIncrease)
            {
                original += increment;
            }
            else
            {
                original -= increment;
            }

            if (original < 0) original = 0;

            return "" + original;
        }
    }
}
