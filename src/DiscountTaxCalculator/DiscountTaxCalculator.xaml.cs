/*
 * Applies a percentage discount or markup and a sales tax to a price and shows the change, the tax
 * and the total. Calculate does all the work; the Calculate button and either radio button run it,
 * so switching mode recomputes at once. The discount button is checked when the page opens.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace FinancialCalculators.DiscountTaxCalculator
{
    public partial class DiscountTaxCalculator : PhoneApplicationPage
    {
        string myBodyText = "";

        #region DiscountTaxCalculator

        public DiscountTaxCalculator()
        {
            InitializeComponent();

            // Result fields start transparent and keep their layout space until Calculate sets
            // them to 1.
            this.SavingsLabel.Opacity = 0;
            this.SavingsResult.Opacity = 0;
            this.Tax.Opacity = 0;
            this.TaxResult.Opacity = 0;
            this.TotalPayment.Opacity = 0;
            this.TotalPaymentResult.Opacity = 0;

            // The page starts in discount mode.
            this.discountRadioButton.IsChecked = true;
        }

        #endregion

        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows only the digit keys 0-9 (codes 48-57), the period key (code 190) and
            // backspace (code 8); all other keys are swallowed.
            if (e.PlatformKeyCode == 8 || e.PlatformKeyCode == 190 || (e.PlatformKeyCode >= 48 && e.PlatformKeyCode <= 57))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void Calculate()
        {
            // Results are shown before parsing, so a failed parse leaves earlier values visible.
            this.SavingsLabel.Opacity = 1;
            this.SavingsResult.Opacity = 1;
            this.Tax.Opacity = 1;
            this.TaxResult.Opacity = 1;
            this.TotalPayment.Opacity = 1;
            this.TotalPaymentResult.Opacity = 1;

            try
            {
                double price = double.Parse(Util.utlStrNum(PriceInput.Text));
                double salesTax = double.Parse(Util.utlStrNum(SalesTaxInput.Text));
                double percentOff = double.Parse(Util.utlStrNum(PercentOffInput.Text));
                // Percentages above 100 are clamped, so a discount never gives a negative total
                // and a markup at most doubles the price.
                if(percentOff > 100) percentOff = 100;

                // Discount mode, e.g. price 100, 20% off, 8% tax: total 100 * 0.8 * 1.08 = 86.4,
                // savings 100 * 0.2 * 1.08 = 21.6 with tax included, tax 100 * 0.8 * 0.08 = 6.4.
                double totalPayment = price * (1-percentOff/100) * (1+salesTax/100);
                double savings = price * (percentOff/100) * (1+salesTax/100);
                double tax = price * (1-percentOff/100) * salesTax/100;

                SavingsLabel.Text = "Savings: ";
                // With discount unchecked the percentage is added instead: the same inputs give
                // total 100 * 1.2 * 1.08 = 129.6, tax 9.6 and 21.6 more to pay, and the label
                // changes to match.
                if(discountRadioButton.IsChecked == false) 
                {
                    totalPayment = price * (1+percentOff/100) * (1+salesTax/100);
                    savings = price * (percentOff/100) * (1+salesTax/100);
                    tax = price * (1+percentOff/100) * salesTax/100;
                    SavingsLabel.Text = "More to pay: ";
                }

                SavingsResult.Text = String.Format("{0:C}", savings);
                TaxResult.Text = String.Format("{0:C}", tax);
                TotalPaymentResult.Text = String.Format("{0:C}", totalPayment);

                myBodyText = "Price: " + PriceInput.Text + "\n";
                if(discountRadioButton.IsChecked == true) 
                {
                    myBodyText = myBodyText + "Percentage off: " + PercentOffInput.Text + "%\n";
                }
                else
                {
                    myBodyText = myBodyText + "Percentage Up: " + PercentOffInput.Text + "%\n";
                }
                myBodyText = myBodyText + "Sales Tax: " + SalesTaxInput.Text + "%\n";
                myBodyText += "\nCalculation Result: \n\n";
                myBodyText = myBodyText + "Tax: " + String.Format("{0:C}", tax) + "\n";
                if(discountRadioButton.IsChecked == true) 
                {
                    myBodyText = myBodyText + "Savings: " + String.Format("{0:C}", savings) + "\n";
                }
                else
                {
                    myBodyText = myBodyText + "More to pay: " + String.Format("{0:C}", savings) + "\n";
                }
                myBodyText = myBodyText + "Total Payment: " + String.Format("{0:C}", totalPayment) + "\n";

            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);

                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
            }
        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Reloads this page by navigating to its own Source with Reset=true appended.
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Recomputes on every mode change, so empty or invalid inputs raise the alert here
            // too.
            Calculate();
        }
    }
}
