/*
 * Settings page for whether a trade-in's value is deducted before sales tax is applied, kept as
 * "YES" or "NO" under the TAX_DEDUCTION key in application settings. The constructor preselects a
 * radio button from the stored value, OK writes the current choice back and returns, and Cancel
 * returns without writing anything.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace FinancialCalculators.AutoLoanCalculator
{
    public partial class AutoLoanSetting : PhoneApplicationPage
    {
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public AutoLoanSetting()
        {
            InitializeComponent();

            Note.Text = "Note: In most states in US, you pay sales tax only on the difference between the new car price and the value of your trade-in. Some states such as California, DC, Hawaii, Michigan allow no deductions for trade-ins when calculating sales tax.";

            // Deduction is the default, so this button stays selected when no value has been
            // stored yet.
            taxDeductionRadioButton.IsChecked = true;

            if (settings.Contains("TAX_DEDUCTION") && (settings["TAX_DEDUCTION"] != null))
            {
                // Only the exact string "NO" selects no deduction; any other stored string falls
                // through to deduction.
                if ("NO".Equals((String) settings["TAX_DEDUCTION"]))
                {
                    noTaxDeductionRadioButton.IsChecked = true;
                }

                else
                {
                    taxDeductionRadioButton.IsChecked = true;

                }
            }

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (taxDeductionRadioButton.IsChecked == true)
            {
                // The indexer adds the key on the first save and replaces the value afterwards.
                settings["TAX_DEDUCTION"] = "YES";
            }

            else
            {
                settings["TAX_DEDUCTION"] = "NO";
            }

            NavigationService.GoBack();
        }






        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }



    }
}
