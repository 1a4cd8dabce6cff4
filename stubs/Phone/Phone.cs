// Stand-in for the Windows Phone 8 SDK's Microsoft.Phone.Controls (PhoneApplicationPage and Frame,
// the toolkit's ListPicker, Pivot), System.Windows.Navigation, Microsoft.Phone.Shell and
// Microsoft.Phone.Tasks. Navigation is queued on the dispatcher as on the phone; the phone's mail and
// browser apps are not rebuilt: their tasks print what they would open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        readonly IDictionary<string, string> query;
        internal NavigationContext(IDictionary<string, string> query) { this.query = query; }
        public IDictionary<string, string> QueryString { get { return query; } }
    }

    /// <summary>The frame's navigation as a page sees it.</summary>
    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public Uri Source { get { return frame.Source; } }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
    }

    /// <summary>
    /// The phone's frame: Navigate is queued on the dispatcher (a second Navigate while one is
    /// queued is refused), each navigation makes a new page of the x:Class of the XAML at the URI's
    /// path, and a back stack returns to earlier instances.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<KeyValuePair<Uri, PhoneApplicationPage>> backStack = new Stack<KeyValuePair<Uri, PhoneApplicationPage>>();
        Uri pending;

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        /// <summary>Raised when Back is pressed on the first page: the app closes.</summary>
        internal event EventHandler Closed;

        public Uri Source { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        internal PhoneApplicationPage CurrentPage { get { return Content as PhoneApplicationPage; } }

        public bool Navigate(Uri source)
        {
            if (pending != null) return false;
            pending = source;
            Dispatcher.Current.BeginInvoke(() =>
            {
                pending = null;
                PhoneApplicationPage page;
                try { page = CreatePage(source); }
                catch (Exception ex)
                {
                    var failed = new NavigationFailedEventArgs { Exception = ex };
                    if (NavigationFailed != null) NavigationFailed(this, failed);
                    throw;
                }
                if (CurrentPage != null) backStack.Push(new KeyValuePair<Uri, PhoneApplicationPage>(Source, CurrentPage));
                Show(source, page);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back.");
            var previous = backStack.Pop();
            Show(previous.Key, previous.Value);
        }

        /// <summary>The hardware Back key: on the first page it closes the app.</summary>
        internal void PressBack()
        {
            if (CanGoBack) GoBack();
            else
            {
                if (CurrentPage != null) CurrentPage.NavigatedFrom(new NavigationEventArgs { Uri = new Uri("app://external/", UriKind.Absolute) });
                if (Closed != null) Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>Leaves the current page for another app (Deactivated) or comes back to it (Activated).</summary>
        internal void Leave() { if (CurrentPage != null) CurrentPage.NavigatedFrom(new NavigationEventArgs { Uri = new Uri("app://external/", UriKind.Absolute) }); }

        internal void Return() { if (CurrentPage != null) CurrentPage.NavigatedTo(new NavigationEventArgs { Uri = Source }); }

        void Show(Uri source, PhoneApplicationPage page)
        {
            var old = CurrentPage;
            var args = new NavigationEventArgs { Uri = source };
            if (old != null) old.NavigatedFrom(args);
            Source = source;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(Query(source));
            Content = page;
            page.NavigatedTo(args);
            if (Navigated != null) Navigated(this, args);
            page.RaiseLoaded();
        }

        static PhoneApplicationPage CreatePage(Uri source)
        {
            string path = source.OriginalString;
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            Type type = XamlLoader.ClassOf(path.TrimStart('/'));
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        static IDictionary<string, string> Query(Uri source)
        {
            var query = new Dictionary<string, string>();
            string s = source.OriginalString;
            int q = s.IndexOf('?');
            if (q < 0) return query;
            foreach (string pair in s.Substring(q + 1).Split('&', '?'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return query;
        }
    }

    /// <summary>The toolkit's ListPicker: a list whose first item is selected once it has items.</summary>
    public class ListPicker : ItemsControl
    {
        public DataTemplate FullModeItemTemplate { get; set; }

        internal override void OnItemsChanged()
        {
            if (SelectedIndex == -1 && Items.Count > 0) SelectedIndex = 0;
        }

        /// <summary>Only the selected item shows, as the closed picker does.</summary>
        internal override IEnumerable<FrameworkElement> ChildElements()
        {
            return SelectedIndex >= 0 && SelectedIndex < Rows.Count ? new[] { Rows[SelectedIndex] } : Enumerable.Empty<FrameworkElement>();
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>
    /// Pivot: the first item is selected once there is one; SelectionChanged for that first
    /// selection comes when the pivot is loaded, as on the phone. Only the selected item shows.
    /// </summary>
    public class Pivot : ItemsControl
    {
        bool announced;
        public object Title { get; set; }

        internal override void OnItemsChanged()
        {
            if (SelectedIndex == -1 && Items.Count > 0) SelectSilently(0);
        }

        internal override void OnLoaded()
        {
            if (announced) return;
            announced = true;
            RaiseSelectionChanged();
        }

        internal override IEnumerable<FrameworkElement> ChildElements()
        {
            return SelectedIndex >= 0 && SelectedIndex < Rows.Count ? new[] { Rows[SelectedIndex] } : Enumerable.Empty<FrameworkElement>();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }

    /// <summary>The app's lifetime events; the host raises them as the phone would.</summary>
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public PhoneApplicationService() { Current = this; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        readonly List<object> menuItems = new List<object>();
        public ApplicationBar() { IsVisible = true; IsMenuEnabled = true; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList MenuItems { get { return menuItems; } }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>Where the phone's apps that a task opens are shown instead (the host's output).</summary>
    public static class PhoneTasks
    {
        public static Action<string> Output = Console.WriteLine;
    }

    /// <summary>Stands in for the phone's mail app: prints the mail it would compose.</summary>
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            PhoneTasks.Output("[Email] To: " + To + "\n[Email] Subject: " + Subject + "\n[Email] Body: " + Body);
        }
    }

    /// <summary>Stands in for the phone's browser: prints the address it would open.</summary>
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { PhoneTasks.Output("[Browser] " + Uri); }
    }
}
