/*
 * Time-value-of-money calculator page: the user fills in four of present value, payment, future
 * value, annual rate and period count, then taps a button to solve for the fifth. Each button
 * passes a target name to Calculate, which reads all five fields, turns the annual rate into a
 * per-period rate from the chosen compounding, and writes the result back into that target's
 * field. Payments at the beginning of each period are handled by scaling the payment so that the
 * end-of-period formulas still apply. After each successful calculation a text summary is stored
 * in a field, and the email button sends that summary.
 */
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Advertising.Mobile.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Phone.Tasks;


namespace FinancialCalculators.TVMCalculator
{
    public partial class TVMCalculator : PhoneApplicationPage
    {
        /// <summary>
        /// Filled only after Calculate succeeds, so tapping email before any calculation sends an
        /// empty body.
        /// </summary>
        string myBodyText = "";

        /// <summary>
        /// Calculate looks up the picker's SelectedIndex in this array, so its order must match the
        /// picker items added in the constructor.
        /// </summary>
        string[] CompoundingList = { "Annually", "Semiannually", "Quarterly", "Monthly", "Weekly", "Daily" };

        public TVMCalculator()
        {
            InitializeComponent();


            List<ListItem> lti = new List<ListItem>();
            lti.Add(new ListItem { item = "Annually" });
            lti.Add(new ListItem { item = "Semiannually" });
            lti.Add(new ListItem { item = "Quarterly" });
            lti.Add(new ListItem { item = "Monthly" });
            lti.Add(new ListItem { item = "Weekly" });
            lti.Add(new ListItem { item = "Daily" });

            this.lpkCompounding.ItemsSource = lti;
            // Index 3 is "Monthly" in both lists, the default compounding.
            this.lpkCompounding.SelectedIndex = 3;

            endRadioButton.IsChecked = true;

        }


        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the page from its own address with a Reset=true query added.
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
           
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = "TVM Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;

            emailComposeTask.Show();
        }




        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Suppresses the Space key in the amount fields. All other keys pass
            // through.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }

            else
            {
                e.Handled = false;
            }
        }






        /// <summary>
        /// All five fields are parsed whatever the target, so every field needs a parsable value; a
        /// blank or bad one makes the parse throw and the catch block shows the alert.
        /// </summary>
        private void Calculate(String target)
        {
            try
            {
                double PV = double.Parse(Util.utlStrNum(PresentValueInput.Text));
                double PMT = double.Parse(Util.utlStrNum(PaymentInput.Text));
                double FV = double.Parse(Util.utlStrNum(FutureValueInput.Text));
                double N = double.Parse(Util.utlStrNum(PeriodsInput.Text));
                double i = double.Parse(Util.utlStrNum(RateInput.Text));



                // Converts the annual percentage into a rate per compounding period; for example 6
                // with Monthly gives 6 / 12 / 100 = 0.005.
                double j = i / 100.0;

                string mode = CompoundingList[lpkCompounding.SelectedIndex];

                if ("Daily".Equals(mode))
                {
                    j = i / 365.0 / 100.0;
                }

                if ("Weekly".Equals(mode))
                {
                    j = i / 52.0 / 100.0;
                }

                if ("Monthly".Equals(mode))
                {
                    j = i / 12.0 / 100.0;
                }

                if ("Quarterly".Equals(mode))
                {
                    j = i / 4.0 / 100.0;
                }

                if ("Semiannually".Equals(mode))
                {
                    j = i / 2.0 / 100.0;
                }

                if ("Annually".Equals(mode))
                {
                    j = i / 1.0 / 100.0;
                }




                // In Beginning mode each payment earns one extra period of interest, so it is
                // scaled by (1 + j). This lets the end-of-period formulas below apply. For
                // example, 100 at j = 0.01 becomes 101. When the rate is the unknown, j is not
                // known yet, so the Rate branch shifts the payments instead.
                if (true == beginningRadioButton.IsChecked && !"Rate".Equals(target))
                    PMT = (1.0 + j) * PMT;



                if ("FV".Equals(target))
                {
                    // Cash flows paid and received carry opposite signs. For example PV 1000, PMT
                    // 0, j 0.01, N 12 gives FV = -1000 * 1.01^12 = about -1126.83.
                    FV = (-PV * Math.Pow(1.0 + j, N) - PMT * (Math.Pow(1.0 + j, N) - 1.0) / j);

                    if ("No Compound".Equals(mode))
                    {
                        FV = (-PV * (1.0 + N / 12.0 * i / 100.0) - PMT * N);
                    }

                    // The 0.## format rounds to two decimals and drops trailing zeros, so 1126.80
                    // shows as 1126.8.
                    FutureValueInput.Text = String.Format("{0:0.##}", FV);
                }


                if ("PV".Equals(target))
                {
                    // Rearranges the same equation to solve for PV, discounting FV plus the
                    // payments' accumulated value over N periods.
                    PV = (-(FV + PMT * (Math.Pow(1.0 + j, N) - 1.0) / j)) / Math.Pow(1.0 + j, N);
                    PresentValueInput.Text = String.Format("{0:0.##}", PV);


                }


                if ("PMT".Equals(target))
                {
                    // The result depends only on PV, FV, j and N, so the payment scaling applied
                    // earlier has no effect here.
                    PMT = ((FV + PV * Math.Pow(1.0 + j, N))) / ((1.0 - Math.Pow(1.0 + j, N)) / j);

                    // Removes the one extra period of interest so the field shows the actual
                    // payment made at the start of each period; for example 101 at j 0.01 becomes
                    // 100.
                    if (true == beginningRadioButton.IsChecked)
                        PMT = PMT / (1.0 + j);

                    PaymentInput.Text = String.Format("{0:0.##}", PMT);

                }


                if ("Rate".Equals(target))              
                {
                    
                    // When the payment rounds to zero, the rate has a closed form: (-FV/PV)^(1/N)
                    // - 1. Otherwise Util.tvmi is used; in Beginning mode the first payment moves into
                    // PV and one payment out of FV, which gives the same equation at the end.
                    if (Math.Round(PMT)!=0)
                    {
                        i = (true == beginningRadioButton.IsChecked) ? Util.tvmi(PV + PMT, PMT, FV - PMT, N) : Util.tvmi(PV, PMT, FV, N);
                    }

                    else
                    {
                        // For example PV 1000, FV -1126.83 and N 12 give 1.12683^(1/12) - 1, about
                        // 0.01 per period.
                        i = (Math.Pow(-FV / PV, 1.0 / N) - 1.0);
                    }

                    // The rate found so far is per period; multiplying by the periods per year
                    // gives the annual rate. Annually needs no branch, as its factor is 1.
                    if ("Daily".Equals(mode))
                    {
                        i = i * 365.0;
                    }

                    if ("Weekly".Equals(mode))
                    {
                        i = i * 52.0;
                    }


                    if ("Monthly".Equals(mode))
                    {
                        i = i * 12.0;
                    }


                    if ("Quarterly".Equals(mode))
                    {
                        i = i * 4.0;
                    }


                    if ("Semiannually".Equals(mode))
                    {
                        i = i * 2.0;
                    }


                    // Shown as a percentage with up to three decimals, so 0.005 per month becomes
                    // 0.06 a year and shows as 6.
                    RateInput.Text = String.Format("{0:0.###}", (i * 100.0));
                }

 


                if ("Period".Equals(target))
                {
                    // Solves the annuity equation for N with logarithms; PMT here already carries
                    // the Beginning-mode scaling. When the ratio inside the log is not positive, n
                    // is NaN, which the double division returns instead of throwing.
                    double n = Math.Log((-FV + PMT / j) / (PV + PMT / j)) / Math.Log(1.0 + j);
                    PeriodsInput.Text = String.Format("{0:0.##}", n);


               }


              

                // Built from the text boxes after the result has been written, so the summary
                // includes the value just calculated.
                myBodyText = "Present Value (PV): " + PresentValueInput.Text + "\n";
                myBodyText += "Payment (PMT): " + PaymentInput.Text + "\n";
                myBodyText += "Future Value (FV): " + FutureValueInput.Text + "\n";
                myBodyText += "Annual Rate (I/YR): " + RateInput.Text + "\n";
                myBodyText += "Period (N): " + PeriodsInput.Text + "\n\n";

                myBodyText += "Compound: " + mode + "\n";
                // Any state of the beginning button other than checked is reported as End.
                String xmode = (true == beginningRadioButton.IsChecked) ? "Beginning" : "End";
                myBodyText += "Mode: " + xmode + "\n";
                
                

            }


            catch (Exception ex)
            {
                // Any exception in the block, including an out-of-range compounding index, ends up
                // here; results already written to a field stay there.
                System.Windows.MessageBox.Show("Cannot calculate, please check input!", "Alert", MessageBoxButton.OK);
                Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
            }



        }



        private void PVButton_Click(object sender, RoutedEventArgs e)
        {
            // The target strings passed by these handlers must match the names Calculate compares
            // against, or no branch runs and no result is written.
            Calculate("PV");
            
        }

        private void PMTButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate("PMT");
           
        }

        private void FVButton_Click(object sender, RoutedEventArgs e)
        {
             Calculate("FV");
           
        }

        private void RateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate("Rate");
        }

        private void PeriodButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate("Period");
        }
 
 

    }
}
