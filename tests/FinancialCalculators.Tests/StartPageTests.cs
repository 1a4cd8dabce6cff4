/*
 * Checks the start page and what hangs off it through the phone host: the thirteen calculators in
 * MainViewModel.defaultAppList order, navigation to each and back, an edited order that is saved
 * and reset, the About entries and a deactivate/activate cycle. Each test starts a phone with a
 * fresh settings folder, and one reuses that folder to simulate a restart. Two tests work on app
 * objects directly, navigating the root frame or building a ProgressBarWithText.
 */
using System;
using System.Linq;
using System.Windows;
using FinancialCalculators.Helpers.ProgressBar;
using Microsoft.Phone.Controls;
using Xunit;

namespace FinancialCalculators.Tests
{
    public class StartPageTests
    {

        [Fact]
        public void StartListsTheCalculatorsInTheDefaultOrderWithTheirIcons()
        {
            var phone = Phone.Start();
            string screen = phone.Show();
            Assert.StartsWith("/MainPage.xaml\n", screen);
            string[] rows = Phone.Rows(screen);
            // Row i must end with the i-th default name; icons are checked only for the first and
            // last rows.
            Assert.Equal(13, rows.Length);
            for (int i = 0; i < 13; i++)
                Assert.EndsWith("| " + MainViewModel.defaultAppList[i], rows[i]);
            Assert.Contains("Images/icon_tvm.png | TVM Calculator", rows[0]);
            Assert.Contains("Images/icon_irr_nvp.png | IRR NPV Calculator", rows[12]);
            Assert.True(App.ViewModel.IsDataLoaded);
            Assert.Equal(13, App.ViewModel.Items.Count);
        }

        [Fact]
        public void EachRowOpensItsOwnCalculatorAndBackReturnsToTheList()
        {
            var phone = Phone.Start();
            // Page paths listed in defaultAppList order, so index i pairs a name with its page.
            string[] pages = { "TVMCalculator/TVMCalculator", "Currencies/CurrencyMainPage", "LoanCalculator/LoanCalculator",
                "InterestCalculator/InterestCalculator", "CreditCardPayoffCalculator/CreditCardPayoffCalculator",
                "Calculator401k/Calculator401k", "TipCalculator/TipCalculator", "APRCalculator/APRCalculator",
                "ROICalculator/ROICalculator", "AutoLoanCalculator/AutoLoanCalculator",
                "CreditCardMinimumCalculator/CreditCardMinimumCalculator", "DiscountTaxCalculator/DiscountTaxCalculator",
                "IRRNPVCalculator/IRRNPVCalculator" };
            for (int i = 0; i < 13; i++)
            {
                string page = phone.Open(MainViewModel.defaultAppList[i]);
                Assert.StartsWith("/" + pages[i] + ".xaml\n", page);
                Assert.Contains("TextBlock ApplicationTitle: ", page);
                phone.Do("back");
                Assert.StartsWith("/MainPage.xaml\n", phone.Show());
            }
            // Back on the start page ends the app.
            Assert.Contains("the app has closed", phone.Do("back"));
        }

        [Fact]
        public void EditedOrderIsSavedSurvivesARestartAndResetRestoresTheDefault()
        {
            var phone = Phone.Start();
            // After these taps the asserts show Loan and Currency Converter swapped at rows 1 and
            // 2, while row 12 keeps IRR NPV.
            phone.Do("menu edit", "tap lstCalcItems#0/0", "tap lstCalcItems#1/1", "tap lstCalcItems#12/1");
            string[] edited = Phone.Rows(phone.Show());
            Assert.Contains("#1 Loan Calculator", edited[1]);
            Assert.Contains("#2 Currency Converter", edited[2]);
            Assert.Contains("#12 IRR NPV Calculator", edited[12]);
            // Save makes the edited order the start list.
            phone.Do("tap Save");
            Assert.EndsWith("| Loan Calculator", Phone.Rows(phone.Show())[1]);

            // The same settings folder is passed in, so the restarted app reads the saved order.
            var restarted = Phone.Start(phone.Settings);
            Assert.EndsWith("| Loan Calculator", Phone.Rows(restarted.Show())[1]);
            // The menu reset brings back the default order at once.
            restarted.Do("menu reset");
            Assert.EndsWith("| Currency Converter", Phone.Rows(restarted.Show())[1]);

            // Moving a row in edit and then tapping Reset also leaves the default order.
            restarted.Do("menu edit", "tap lstCalcItems#2/0", "tap Reset");
            Assert.EndsWith("| Currency Converter", Phone.Rows(restarted.Show())[1]);
        }

        [Fact]
        public void AboutEntriesOpenTheBrowserTheMailAndTheLicence()
        {
            var phone = Phone.Start();
            phone.Do("menu about");
            Assert.Contains("[Browser] https://calculators.example/winphone", phone.Do("tap AboutListBox#0"));
            string mail = phone.Do("tap AboutListBox#1");
            Assert.Contains("[Email] To: feedback@calculators.example", mail);
            Assert.Contains("[Email] Subject: Financial Calculators - Feedback", mail);
            Assert.Contains("[Browser] https://calculators.example/ios-edition", phone.Do("tap AboutListBox#2"));
            Assert.Contains("[Browser] https://calculators.example/android-edition", phone.Do("tap AboutListBox#3"));
            Assert.Contains("[MessageBox] EULA: In no event shall", phone.Do("tap AboutListBox#4"));
        }

        [Fact]
        public void SwitchingAwayAndBackKeepsTheLoadedViewModel()
        {
            var phone = Phone.Start();
            // The view model loaded at start keeps its 13 items across the cycle, and the list is
            // shown again.
            phone.Do("deactivate", "activate");
            Assert.Equal(13, App.ViewModel.Items.Count);
            Assert.Equal(13, Phone.Rows(phone.Show()).Length);
        }

        [Fact]
        public void DetailsPageTakesItsItemFromTheQuery()
        {
            var phone = Phone.Start();
            var frame = (PhoneApplicationFrame)Application.Current.RootVisual;
            // The details page is accepted with its query, a second Navigate before the wait
            // returns false, and after the wait the page's DataContext is the very Items[2]
            // object.
            Assert.True(frame.Navigate(new Uri("/DetailsPage.xaml?selectedItem=2", UriKind.Relative)));
            Assert.False(frame.Navigate(new Uri("/About.xaml", UriKind.Relative)));
            phone.Do("wait");
            Assert.Same(App.ViewModel.Items[2], ((DetailsPage)frame.Content).DataContext);
        }

        [Fact]
        public void ProgressBarWithTextShowsItsPanelOnlyWhileShowProgressIsTrue()
        {
            // Started only for its side effects; the returned phone is not used.
            Phone.Start();
            var bar = new ProgressBarWithText { Text = "Loading" };
            var panel = (System.Windows.Controls.StackPanel)bar.FindName("stackPanel");
            Assert.Equal(Visibility.Collapsed, panel.Visibility);
            // ShowProgress alone drives the panel's visibility, and the panel holds exactly one
            // TextBlock carrying Text.
            bar.ShowProgress = true;
            Assert.Equal(Visibility.Visible, panel.Visibility);
            Assert.Equal("Loading", panel.Children.OfType<System.Windows.Controls.TextBlock>().Single().Text);
            bar.ShowProgress = false;
            Assert.Equal(Visibility.Collapsed, panel.Visibility);
        }
    }
}
