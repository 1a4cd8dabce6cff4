/*
 * Settings page for whether the tip is worked out on the amount after tax, kept as "YES" or "NO"
 * under the TIP_TAX key in application settings. The constructor selects a radio button from the
 * stored value, OK saves the choice and returns, and Cancel returns without saving.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace FinancialCalculators.TipCalculator
{
    public partial class TipSetting : PhoneApplicationPage
    {
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public TipSetting()
        {
            InitializeComponent();

            // When the key is missing or null, this constructor selects neither button.
            if (settings.Contains("TIP_TAX") && (settings["TIP_TAX"] != null))
            {
                // Only "NO" selects tip before tax; any other stored string selects tip after tax.
                if ("NO".Equals((String)settings["TIP_TAX"]))
                {
                    tipBeforeTaxRadioButton.IsChecked = true;
                }

                else
                {
                    tipAfterTaxRadioButton.IsChecked = true;

                }
            }

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            
                
           
            // When the after-tax button is not checked, including when no button is selected, "NO"
            // is stored.
            if (tipAfterTaxRadioButton.IsChecked == true)
            {
                settings["TIP_TAX"] = "YES";
            }
                
            else
            {
                settings["TIP_TAX"] = "NO";
            }

            NavigationService.GoBack();
        }
    }
}
