/*
 * A user control exposing two dependency properties that XAML can set or bind: ShowProgress, which
 * defaults to false, and Text, which defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;
namespace FinancialCalculators.Helpers.ProgressBar
{
    public partial class ProgressBarWithText : UserControl
    {
        public static readonly DependencyProperty ShowProgressProperty =
       DependencyProperty.Register("ShowProgress", typeof(bool), typeof(ProgressBarWithText), new PropertyMetadata(false));

        public bool ShowProgress
        {
            get { return (bool)GetValue(ShowProgressProperty); }
            set { SetValue(ShowProgressProperty, value); }
        }


        public static readonly DependencyProperty TextProperty =
       DependencyProperty.Register("Text", typeof(string), typeof(ProgressBarWithText), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ProgressBarWithText()
        {
            InitializeComponent();
            // Points the inner panel's DataContext at the control so its markup can bind to
            // ShowProgress and Text. The control's own DataContext is left for the host page.
            stackPanel.DataContext = this;
        }
    }
}
