/*
 * Lets the user reorder the list of calculators. The order comes from the comma-joined CALC_LIST
 * setting, or from the default list when none is saved, and fills an observable collection bound
 * to the page. Each up or down tap swaps an entry with its neighbour and saves the new order at
 * once, so the save button only navigates back. Reset deletes the setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows.Resources;

namespace FinancialCalculators
{
    [DataContract]
    public class EditListItem
    {
        public string name
        {
            get;
            set;
        }
        
        /// <summary>
        /// Both up and down hold the row's current index as text; the move handlers read an index
        /// from the tapped image's Tag.
        /// </summary>
        [DataMember]
        public string up
        {
            get;
            set;
        }
        [DataMember]
        public string down
        {
            get;
            set;
        }
    }

    public partial class EditList : PhoneApplicationPage
    {
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        ObservableCollection<EditListItem> calcItems = new ObservableCollection<EditListItem>();
        string[] calcList;
        // Constructor
        public EditList()
        {
            InitializeComponent();
            calcList = MainViewModel.defaultAppList;
            
            if (settings.Contains("CALC_LIST") && settings["CALC_LIST"] != null)
            {
                string calcListCached = (string)settings["CALC_LIST"];
                calcList = calcListCached.Split(',');
            }
            
            for (int i = 0; i < calcList.Length; i++)
            {
                calcItems.Add(new EditListItem() { name = calcList[i],
                                    up = i+"",
                                    down = i+""});
            }
            lstCalcItems.ItemsSource = calcItems;
        }

        private void Up_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            String position = ((sender as Image).Tag).ToString();

            int index = int.Parse(position);
            // The first row cannot move up. Example: tapping index 2 moves that entry to 1 and the
            // entry from 1 down to 2, and both get their new index.
            if (index == 0) return;
            EditListItem item = calcItems.ElementAt(index);
            calcItems.RemoveAt(index);
            item.up = (index - 1) + "";
            item.down = (index - 1) + "";
            calcItems.Insert(index - 1, item);
            // The displaced neighbour is removed and reinserted at the same spot because
            // EditListItem raises no change events; reinserting it makes the list show its new
            // index.
            item = calcItems.ElementAt(index);
            item.up = (index) + "";
            item.down = (index) + "";
            calcItems.RemoveAt(index);
            calcItems.Insert(index, item);
            saveList();
        }

        private void Down_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            String position = ((sender as Image).Tag).ToString();

            int index = int.Parse(position);
            // The last row cannot move down; the steps mirror the up handler, using index + 1.
            if ((index+1) >= calcList.Length) return;
            EditListItem item = calcItems.ElementAt(index);
            calcItems.RemoveAt(index);
            item.up = (index + 1) + "";
            item.down = (index + 1) + "";
            calcItems.Insert(index + 1, item);
            item = calcItems.ElementAt(index);
            item.up = (index) + "";
            item.down = (index) + "";
            calcItems.RemoveAt(index);
            calcItems.Insert(index, item);
            saveList();
        }

        /// <summary>
        /// Writes the names in their current order joined by commas, which the constructor splits
        /// back apart.
        /// </summary>
        private void saveList()
        {
            string str = "";
            for (int i = 0; i < calcItems.Count; i++)
            {
                if ("".Equals(str))
                {
                    str = calcItems.ElementAt(i).name;
                }
                else
                {
                    str = str + "," + calcItems.ElementAt(i).name;
                }
            }
            settings["CALC_LIST"] = str;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // With the setting gone, the next load of this page falls back to
            // MainViewModel.defaultAppList.
            settings.Remove("CALC_LIST");
            NavigationService.Navigate(new Uri("/MainPage.xaml?Refresh=true", UriKind.Relative));
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml?Refresh=true", UriKind.Relative));
        }
    }
}
