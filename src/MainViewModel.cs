/*
 * Builds the list of calculators the main page shows. LoadData reads a comma-separated list of
 * names from the application settings under CALC_LIST, or uses defaultAppList when that key is
 * absent or null. It then adds one ItemViewModel per name, holding the name and its icon path from
 * a fixed lookup table. IsDataLoaded turns true once the items are added. Items starts empty in
 * the constructor, and each LoadData call appends to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace FinancialCalculators
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// The calculator names in their default order; each one must match a key in the icon table
        /// built in LoadData.
        /// </summary>
        public static string[] defaultAppList = { "TVM Calculator", "Currency Converter", "Loan Calculator",
                                      "Compound Interest Calculator", "Credit Card Payoff Calculator", 
                                      "Retirement/401k Calculator","Tip Calculator","APR Calculator",
                                      "ROI Calculator", "Auto Loan Calculator", "Credit Card Minimum Payment", 
                                      "Discount and Tax Calculator", "IRR NPV Calculator"};

        
        /// <summary>
        /// A collection for ItemViewModel objects.
        /// </summary> 
        public ObservableCollection<ItemViewModel> Items { get; private set; }
        public MainViewModel()
        {
            this.Items = new ObservableCollection<ItemViewModel>();
        }

        private string _sampleProperty = "Sample Runtime Property Value";
        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        /// <summary>
        /// Set to true only at the end of LoadData; nothing here sets it back.
        /// </summary>
        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates and adds a few ItemViewModel objects into the Items collection.
        /// </summary>
        public void LoadData()
        {
            // Maps each calculator name to its icon path; names are case-sensitive and must match
            // exactly.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("TVM Calculator", "Images/icon_tvm.png");
            dict.Add("Currency Converter", "Images/icon_currency.png");
            dict.Add("Loan Calculator", "Images/icon_loan.png");
            dict.Add("Compound Interest Calculator", "Images/icon_interest.png"); 
            dict.Add("Credit Card Payoff Calculator", "Images/icon_credit.png"); 
            dict.Add("Retirement/401k Calculator", "Images/icon_401k.png"); 
            dict.Add("Tip Calculator", "Images/icon_tip.png"); 
            dict.Add("APR Calculator", "Images/icon_apr.png"); 
            dict.Add("ROI Calculator", "Images/icon_roi.png"); 
            dict.Add("Auto Loan Calculator", "Images/icon_auto.png");
            dict.Add("Credit Card Minimum Payment", "Images/icon_cc_min.png"); 
            dict.Add("Discount and Tax Calculator", "Images/icon_sale.png"); 
            dict.Add("IRR NPV Calculator", "Images/icon_irr_nvp.png");

            String[] enabledApps = defaultAppList;

            // The saved value is used only when the key exists and holds a non-null string.
            if (settings.Contains("CALC_LIST") && ( (string) settings["CALC_LIST"]) != null)
            {
                string apps = (string)settings["CALC_LIST"];
                // Splitting does no trimming, so "Tip Calculator,ROI Calculator" gives two names,
                // while a space after a comma would stay as part of the next name.
                enabledApps = apps.Split(new char[] { ',' });
            }

            for (int i = 0; i < enabledApps.Length; i++)
            {

                // Every name must be a key of dict, or the indexer throws KeyNotFoundException and
                // no later names are added; LineThree always gets the same fixed text.
                Items.Add(new ItemViewModel() { LineOne = enabledApps[i],  LineTwo = dict[enabledApps[i]], LineThree = "Not used" });
            }


            this.IsDataLoaded = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify the page that a data property in the view model has changed
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    
    }
}
