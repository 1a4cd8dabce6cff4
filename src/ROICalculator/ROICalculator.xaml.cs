/*
 * Computes gain or loss, total return, simple annualized return and compound annualized return
 * from an original amount, a final amount and a term in years and months. The labels, results and
 * e-mail button start transparent. calc fills the result texts and the e-mail body, and makes them
 * visible only if every step succeeds. The e-mail button sends whatever body the last successful
 * calc left. Reset navigates to the same page again with a Reset query.
 */
using System;
using System.Diagnostics;
using System. Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace FinancialCalculators.ROICalculator
{
    public partial class ROICalculator : PhoneApplicationPage
    {
        /// <summary>
        /// Built by calc and read by the e-mail handler; it stays empty until a calculation
        /// succeeds.
        /// </summary>
        public string myBodyText = "";

        public ROICalculator()
        {
            InitializeComponent();

            // Opacity 0 hides the results but keeps their layout space, so the page does not
            // reflow when they appear.
            GainLoss.Opacity = 0;
            ReturnOnInvestment.Opacity = 0;
            SimpleAnnualizedROI.Opacity = 0;
            CompoundAnnualizedROI.Opacity = 0;
            GainLossResult.Opacity = 0;
            ReturnOnInvestmentResult.Opacity = 0;
            SimpleAnnualizedROIResult.Opacity = 0;
            CompoundAnnualizedROIResult.Opacity = 0;
            EmailButton.Opacity = 0;
        }

        // Reset
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // This pushes a new copy of this page, whose constructor hides the results again.
            this.NavigationService.Navigate(new Uri(this.NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        // Calculate
        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            calc ();
        }
        
        // Email
        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask mailSender = new EmailComposeTask();
            mailSender.Subject = "ROI Calculation from Financial Calculators";
            mailSender.Body = myBodyText;
            mailSender.Show();
        }

		// Check the key input is a number
        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Platform key code 190 is the period key, 8 is backspace and 48 to 57 are the digit
            // keys; every other key is marked handled and so is not entered.
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        // Calculate
        private void calc()
        {
            try{
                // A parse error throws here and lands in the catch, which shows the alert and
                // leaves earlier results and body text unchanged.
                Double Original = Double.Parse(OringinalInvestmentInput.Text);
                Double Income = Double.Parse(InvestmentReturnInput.Text);
                string years = YearsInput.Text;
                string months = MonthsInput.Text;
                // Empty year or month fields count as zero, so a term can be given in months
                // alone.
                if ("".Equals(years))
                    years = "0";
                if ("".Equals(months))
                    months = "0";
                int thisAllMonths = Int32.Parse(years) * 12 + Int32.Parse(months);

                // The term should not be zero
                if (thisAllMonths == 0)
                    return;
                // Nothing invested has no return to measure; it takes the alert below.
                if (Original == 0)
                    throw new DivideByZeroException();
                Double gainLoss = Income - Original;
                // Gain as a percentage of the original amount: 1000 growing to 1500 gives gainLoss
                // 500 and ROI 50.
                Double ROI = 100 * gainLoss / Original;
                // Simple annualized ROI scales the total linearly by the term; 50% over 30 months
                // gives 50*12/30 = 20%.
                Double simpleROI = ROI*12/thisAllMonths;
                Double allYears = thisAllMonths / 12.0;

                // This is the yearly growth factor that reaches Income/Original after allYears:
                // 1.5 over 2.5 years gives 1.5^(1/2.5) - 1, about 17.6%.
                Double compoundROI = 100 * (Math.Pow((Income / Original), (1.0 / (allYears))) - 1);

                // output
                GainLossResult.Text = string.Format("{0:C}", gainLoss);
                // The 0.## format keeps at most two decimals and drops trailing zeros, so 20
                // prints as 20%.
                ReturnOnInvestmentResult.Text = string.Format("{0:0.##}%", ROI);
                SimpleAnnualizedROIResult.Text = string.Format("{0:0.##}%", simpleROI);
                CompoundAnnualizedROIResult.Text = string.Format("{0:0.##}%", compoundROI);

                myBodyText = "Original Investment: " + string.Format("{0:C}", Original) + "\n";
                myBodyText += "Investment Return: " + string.Format("{0:C}", Income) + "\n";
                string resultYears = YearsInput.Text;
                string resultMonths = MonthsInput.Text;
                if ("".Equals(resultYears))
                    resultYears = "0";
                if ("".Equals(resultMonths))
                    resultMonths = "0";
                myBodyText += "Term: " + resultYears + " years " + resultMonths + " months\n";
                myBodyText += "\nReturn on Investment: \n\n";

                // The body reuses the formatted result texts, so the e-mail matches what the page
                // shows.
                myBodyText += "Gain or Loss: " + GainLossResult.Text + "\n";
                myBodyText += "Return on Investment: " + ReturnOnInvestmentResult.Text + "\n";
                myBodyText += "Simple Annualized ROI: " + SimpleAnnualizedROIResult.Text + "\n";
                myBodyText += "Compound Annual ROI: " + CompoundAnnualizedROIResult.Text + "\n";
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                return;
            }

            // Show the results
            GainLoss.Opacity = 1;
            ReturnOnInvestment.Opacity = 1;
            SimpleAnnualizedROI.Opacity = 1;
            CompoundAnnualizedROI.Opacity = 1;
            GainLossResult.Opacity = 1;
            ReturnOnInvestmentResult.Opacity = 1;
            SimpleAnnualizedROIResult.Opacity = 1;
            CompoundAnnualizedROIResult.Opacity = 1;
            EmailButton.Opacity = 1;
        }
    }
}
