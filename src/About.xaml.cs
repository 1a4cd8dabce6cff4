/*
 * Fills the about page list with fixed entries and acts on the tapped one. The selection handler
 * compares the selected text against those entries. Depending on the match, it opens a web page in
 * the browser, starts a feedback e-mail with a preset subject and address, or shows the licence
 * text in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace FinancialCalculators
{
    public partial class About : PhoneApplicationPage
    {
        /// <summary>
        /// The first two entries are matched by index and the rest by literal strings, so renaming
        /// or reordering an entry means changing its matching test too.
        /// </summary>
        string[] AboutList = { "Change History", "Send Us Feedback", "iPad/iPhone Edition", "Andriod Edition", "EULA"};
        // Constructor
        public About()
        {
            InitializeComponent();
            AboutListBox.ItemsSource = AboutList;
        }

        private void AboutListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // An index of -1 means nothing is selected, so there is no item to act on.
            if (AboutListBox.SelectedIndex == -1) return;

            // The cast to string holds because ItemsSource is this string array.
            string clickedLink = (string)AboutListBox.SelectedItem;
            //view changelog
            if (clickedLink.Equals(AboutList[0]))
            {
                // Show opens the page in the phone's web browser, leaving this app.
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("https://calculators.example/winphone");
                webBrowserTask.Show();
            }
            //send feedback
            if (clickedLink.Equals(AboutList[1]))
            {
                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.Subject = "Financial Calculators - Feedback";
                emailComposeTask.To = "feedback@calculators.example";
                // The body is left empty for the user to write.
                emailComposeTask.Body = "";
                emailComposeTask.Show();
            }
            //share
            if (clickedLink.Equals("Share with Friend"))
            {
                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.Subject = "Financial Calculators - Window Phone App";
                emailComposeTask.Body = "";
                emailComposeTask.Show();
            }
            //view iPad version
            if (clickedLink.Equals("iPad/iPhone Edition"))
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("https://calculators.example/ios-edition");
                webBrowserTask.Show();
            }
            //view Andriod version
            if (clickedLink.Equals("Andriod Edition"))
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("https://calculators.example/android-edition");
                webBrowserTask.Show();
            }
            //view EULA
            if (clickedLink.Equals("EULA"))
            {
                String eula = "In no event shall, developers of this app be liable for any damages (including, without limitation, lost profits, business interruption, or lost information) rising out of any use of or inability to use this application. In no event will we be liable for loss of data or for indirect, special, incidental, consequential (including lost profit), or other damages, tort or otherwise. LorleRex shall have no liability with respect to the content of the application or any part thereof, including but not limited to errors or omissions contained therein, libel, infringements of rights of publicity, privacy, trademark rights, business interruption, personal injury, loss of privacy, moral rights or the disclosure of confidential information.";
            
                // A single OK button is shown, so the box only displays the text.
                MessageBox.Show(eula, "EULA", MessageBoxButton.OK);
            }
        }

        
    }
}
