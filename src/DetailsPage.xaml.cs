/*
 * Shows one item of the shared view model. The selectedItem query value is parsed as an index into
 * App.ViewModel.Items, and that item becomes the page's data context; without the key, nothing
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace FinancialCalculators
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        // Constructor
        public DetailsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string selectedIndex = "";
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
            {
                int index = int.Parse(selectedIndex);
                DataContext = App.ViewModel.Items[index];
            }
        }
    }
}
