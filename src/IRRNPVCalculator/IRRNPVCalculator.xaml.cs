/*
 * Keeps an editable list of cash flows, computes their net present value at a given discount rate
 * and, when the first flow is negative, their internal rate of return, then builds an email text.
 * The list is an ObservableCollection set as the ItemsSource of lstCashFlow, so adding, deleting
 * and renumbering rows shows up in the list; each item's delete field holds its position.
 * Calculate reads the rate and every row, calls calcNPV and calcIRR, and fills myBodyText for
 * EmailButton_Click.
 */
using Microsoft.Phone.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace FinancialCalculators.IRRNPVCalculator
{
    public partial class IRRNPVCalculator : PhoneApplicationPage
    {
        ObservableCollection<CashFlowItem> cfItems = new ObservableCollection<CashFlowItem>();

        #region IRRNPVCalculator

        public IRRNPVCalculator()
        {
            InitializeComponent();

            this.IRR.Visibility = Visibility.Collapsed;
            this.NPV.Visibility = Visibility.Collapsed;
            this.IRRResult.Visibility = Visibility.Collapsed;
            this.NPVResult.Visibility = Visibility.Collapsed;
            this.EmailButton.Visibility = Visibility.Collapsed;

            // Six empty rows, Cash Flow 0 to 5, each with a delete field equal to its index.
            for (int i = 0; i < 6; i++)
            {
                cfItems.Add(new CashFlowItem { label = "Cash Flow " + i, input = "", delete = i + "" });
            }

            lstCashFlow.ItemsSource = cfItems;
        }

        #endregion

        string myBodyText = "";

        private void AmountInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks the Space key from reaching the text box; every other key passes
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

        private void NoteButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("IRR is not related to the Discount Rate. To calculate NPV, enter a discount rate which may be your borrowing rate.", "Note", MessageBoxButton.OK);
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri(NavigationService.Source + "?Reset=true", UriKind.Relative));
        }

        private void AddRowButton_Click(object sender, RoutedEventArgs e)
        {
            // Count is read before the add, so with six rows the new one becomes Cash Flow 6 with
            // index 6.
            cfItems.Add(new CashFlowItem { label = "Cash Flow " + cfItems.Count, input = "", delete = cfItems.Count + "" });
        }

        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is read as the position to remove, so it must match the row's current index.
            string index = (sender as Button).Tag.ToString();
            cfItems.RemoveAt(int.Parse(index));

            // After a removal the rows are rebuilt from their typed values so labels and indexes
            // run 0 to n-1 again; deleting row 2 of 6 would otherwise leave 0, 1, 3, 4, 5 and a
            // tag 5 past the end.
            string[] values = new string[cfItems.Count];
            for (int i = 0; i < cfItems.Count; i++)
            {
                var item = cfItems.ElementAt(i);
                values[i] = item.input;
            }

            cfItems.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                cfItems.Add(new CashFlowItem { label = "Cash Flow " + i, input = values[i], delete = i + "" });
            }
        }

        private void Calculate()
        {
            this.IRR.Visibility = Visibility.Visible;
            this.NPV.Visibility = Visibility.Visible;
            this.IRRResult.Visibility = Visibility.Visible;
            this.NPVResult.Visibility = Visibility.Visible;
            this.EmailButton.Visibility = Visibility.Visible;

            string discountRateInput = DiscountRateInput.Text;
            var discountRate = 0d;

            // An empty rate counts as 0, making NPV the plain sum of the flows; a rate of 8
            // becomes 0.08.
            if (discountRateInput != null && !("".Equals(discountRateInput)))
            {
                try
                {
                    discountRate = double.Parse(discountRateInput) / 100;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                    MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                    return;
                }
            }

            double[] cashFlows = new double[cfItems.Count];
            for (int i = 0; i < cfItems.Count; i++)
            {
                var item = cfItems.ElementAt(i);
                // A value that cannot be parsed stops the calculation with the alert.
                double cf;
                if (!double.TryParse(Util.utlStrNum(item.input), out cf))
                {
                    MessageBox.Show("Please enter valid number! ", "Alert", MessageBoxButton.OK);
                    return;
                }

                cashFlows[i] = cf;
            }

            NPVResult.Text = string.Format("{0:C}", calcNPV(cashFlows, discountRate));

            // IRR is tried only when the first flow is an outflow; otherwise IRRResult is left empty.
            IRRResult.Text = "";
            if (cashFlows.Length > 0 && cashFlows[0] < 0)
            {
                try
                {
                    double cf = calcIRR(cashFlows) * 100;
                    IRRResult.Text = string.Format("{0:0.###}%", cf);
                }
                catch (Exception ex)
                {
                    // A failure in calcIRR is only logged, so IRRResult stays empty while NPV is
                    // still shown.
                    System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                }
            }


            // The discount rate is copied as typed, each flow is currency formatted, and IRR and
            // NPV come from the result texts.
            myBodyText = "Discount Rate: " + DiscountRateInput.Text + "%\n";
            for (int i = 0; i < cashFlows.Length; i++)
            {
                myBodyText = myBodyText + "Cash Flow " + i + ": " + string.Format("{0:C}", cashFlows[i]) + "\n";
            }
            myBodyText += "\nIRR NPV results: \n\n";
            myBodyText = myBodyText + "Internal Return Rate (IRR): " + IRRResult.Text + "\n";
            myBodyText = myBodyText + "Net Present Value (NPV): " + NPVResult.Text + "\n";
        }

        /// <summary>
        /// funzione NPV
        /// calcola il Net Present Value dati dei flussi di cassa ed un tasso
        /// </summary>
        /// <param name="cf">array dei flussi di cassa in cui l'elemento cf[i] rappresenta l'i-esimo flusso. il primo elemento rappresenta
        /// l'ammontare iniziale (pari quindi all'indice =0 )</param>
        /// <param name="dr">tasso di sconto</param>
        /// <returns></returns>
        public static double calcNPV(double[] cf, double dr)
        {
            double res = 0;
            // attualizzo flussi
            for (int i = 0; i < cf.Length; i++)
            {
                // Flow i is divided by (1 + dr)^i, leaving flow 0 undiscounted; e.g. -100, 60, 60
                // at 0.1 give -100 + 54.55 + 49.59 = 4.13, and an empty array gives 0.
                res += cf[i] / Math.Pow(1 + dr, i);
            }
            return res;
        }

        /// <summary>
        ///  funzione IRR
        ///  calcola IRR dati dei flussi di cassa
        /// </summary>
        /// <param name="cf">array dei flussi di cassa in cui l'elemento cf[i] rappresenta l'i-esimo flusso. il primo elemento rappresenta
        /// l'ammontare iniziale (pari quindi all'indice =0)</param>
        /// <returns></returns>
        public static double calcIRR(double[] cf)
        {
            // tc sums the later flows and e copies them with e[0] = 0, so calcNPV(e, r) is the
            // present value of the inflows alone, which at the IRR equals |cf[0]|; Calculate calls
            // this only with cf[0] < 0.
            Double tc = 0;
            Double[] e = new Double[cf.Length];
            for (int i = 1; i < cf.Length; i++)
            {
                tc += cf[i];
                e[i] = cf[i];
            }

            e[0] = 0;
            // First guess q spreads the growth from |cf[0]| to tc over half the periods; for -100,
            // 60, 60 that is 1.2^(2/3) - 1 ≈ 0.1292, where the inflows are worth F ≈ 100.19.
            Double q = Math.Pow(tc / Math.Abs(cf[0]), 2 / (double)cf.Length) - 1;
            Double F = calcNPV(e, q);
            // Interpolates ln(1 + rate) linearly against ln(value) between rate 0, valued tc, and
            // rate q, valued F, aiming at |cf[0]|; in the example p ≈ 1.0105 and s ≈ 0.1307.
            Double p = Math.Log(tc / Math.Abs(cf[0])) / Math.Log(tc / F);
            Double s = Math.Pow(1 + q, p) - 1;
            Double W = calcNPV(e, s);
            Double x = 0;

            while (true)
            {
                // Each pass repeats that interpolation between the last two rates q and s and
                // their values F and W, a secant step in log space.
                p = Math.Log(W / Math.Abs(cf[0])) / Math.Log(W / F);
                Double tmp = (1 + s) * Math.Pow((1 + q) / (1 + s), p) - 1;
                // Stops once the relative change falls below 1E-10; the example settles at about
                // 0.130663, which Calculate shows as 13.066%.
                if (Math.Abs((s - tmp) / s) >= 1E-10)
                {
                    q = s;
                    s = tmp;
                    F = calcNPV(e, q);
                    W = calcNPV(e, s);
                }
                else
                {
                    x = tmp;
                    break;
                }
            }

            return x;
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Subject = "IRR NPV Calculation from Financial Calculators";
            emailComposeTask.Body = myBodyText;
            emailComposeTask.Show();
        }
    }
}
