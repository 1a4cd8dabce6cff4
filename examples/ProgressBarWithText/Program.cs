// Example: creates the app's ProgressBarWithText through its own XAML, sets Text from the argument,
// turns ShowProgress on and off, and prints the panel's visibility and the text shown after each step.
using System;
using System.Linq;
using System.Windows.Controls;
using FinancialCalculators.Helpers.ProgressBar;

namespace ProgressBarExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var bar = new ProgressBarWithText();
            var panel = (StackPanel)bar.FindName("stackPanel");
            Action<string> print = step => Console.WriteLine(step + ": panel " + panel.Visibility + ", text \"" + panel.Children.OfType<TextBlock>().Single().Text + "\"");
            bar.Text = args.Length > 0 ? string.Join(" ", args) : "Loading...";
            print("Text set");
            bar.ShowProgress = true;
            print("ShowProgress true");
            bar.ShowProgress = false;
            print("ShowProgress false");
        }
    }
}
