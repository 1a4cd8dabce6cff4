// The phone host program: does the phone's part for the app DLL. It creates App as the phone does,
// raises Launching, navigates the root frame to /MainPage.xaml, runs the UI thread's queued work,
// and stands in for screen and touch with one text command a line (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace Phone.Host
{
    /// <summary>
    /// Drives the app DLL in place of the phone. Start installs a new dispatcher, drops cached
    /// settings, sends message boxes, tasks and trace output to the writer, then loads
    /// FinancialCalculators, creates its single Application subclass, takes its one frame property,
    /// raises Launching and queues navigation to the start page. Run and Do feed lines to Execute,
    /// which maps each text command to navigation, lifetime events, typing, taps, list selection or
    /// menu clicks. Questions the app asks are answered through NextLine, from lines queued by Do
    /// first and then from the reader. Each action goes through Guard, which pumps the dispatcher
    /// afterwards and marks the app closed when an exception escapes and RaiseUnhandledException
    /// returns false. Show and Find only walk elements of the current page that are neither
    /// collapsed nor at zero opacity.
    /// </summary>
    public class PhoneHost
    {
        readonly Queue<string> pending = new Queue<string>();
        readonly TextWriter output;
        Func<string> readLine;
        Dispatcher dispatcher;
        PhoneApplicationFrame frame;

        /// <summary>True once the app has closed (Back on the first page, or a crash).</summary>
        public bool Closed { get; private set; }

        public PhoneHost(TextWriter output) { this.output = output; }

        /// <summary>Starts the app as the phone does: App, Launching, then the start page.</summary>
        public void Start()
        {
            dispatcher = Dispatcher.Current = new Dispatcher();
            IsolatedStorageSettings.Reload();
            MessageBox.Output = output.WriteLine;
            MessageBox.ReadAnswer = NextLine;
            PhoneTasks.Output = output.WriteLine;
            Trace.Listeners.Clear();
            Trace.Listeners.Add(new TextWriterTraceListener(output));
            Closed = false;
            Guard(() =>
            {
                Type appType = Assembly.Load("FinancialCalculators").GetTypes().Single(t => typeof(Application).IsAssignableFrom(t));
                Application app = (Application)Activator.CreateInstance(appType);
                frame = (PhoneApplicationFrame)appType.GetProperties().Single(p => p.PropertyType == typeof(PhoneApplicationFrame)).GetValue(app);
                frame.Closed += (s, e) => Close();
                PhoneApplicationService.Current.RaiseLaunching();
                frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
        }

        /// <summary>Reads commands until quit, the end of input or the app's closing.</summary>
        public void Run(TextReader input)
        {
            readLine = input.ReadLine;
            string line;
            while (!Closed && (line = NextLine()) != null)
                if (!Execute(line)) break;
        }

        /// <summary>Runs these lines as input: commands, and answers to questions the app asks.</summary>
        public void Do(params string[] lines)
        {
            foreach (string l in lines) pending.Enqueue(l);
            readLine = () => null;
            while (!Closed && pending.Count > 0) Execute(pending.Dequeue());
        }

        string NextLine()
        {
            if (pending.Count > 0) return pending.Dequeue();
            return readLine == null ? null : readLine();
        }

        PhoneApplicationPage Page { get { return frame == null ? null : frame.CurrentPage; } }

        void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Closed = true;
            output.WriteLine("[Host] the app has closed");
        }

        /// <summary>Runs app code and the queued work after it; an exception that escapes ends the app, as on the phone.</summary>
        void Guard(Action action, int waitMs = 0)
        {
            try
            {
                action();
                dispatcher.Pump(waitMs);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (Application.Current != null && Application.Current.RaiseUnhandledException(ex)) return;
                output.WriteLine("[Unhandled] " + ex.GetType().Name + ": " + ex.Message);
                Closed = true;
                output.WriteLine("[Host] the app has closed");
            }
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string command = words[0], name = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : "";
            if (command == "quit") return false;
            if (Closed) { output.WriteLine("[Host] the app has closed"); return true; }
            switch (command)
            {
                case "show": output.Write(Show()); return true;
                case "wait": Guard(() => { }, 5000); return true;
                case "back": Guard(() => frame.PressBack()); return true;
                case "deactivate": Guard(() => { frame.Leave(); PhoneApplicationService.Current.RaiseDeactivated(); }); return true;
                case "activate": Guard(() => { PhoneApplicationService.Current.RaiseActivated(); frame.Return(); }); return true;
                case "menu": Guard(() => Menu(line.Trim().Substring(4).Trim())); return true;
            }
            object target = name == null ? null : Find(name);
            if (target == null) { output.WriteLine("[Host] nothing named '" + name + "' on this page"); return true; }
            switch (command)
            {
                case "type": Guard(() => Type((TextBox)target, rest)); break;
                case "clear": Guard(() => ((TextBox)target).Text = ""); break;
                case "erase": Guard(() => Type((TextBox)target, "\b")); break;
                case "tap": Guard(() => Tap(target)); break;
                case "select":
                    var list = target as ItemsControl;
                    int index = list == null ? -1 : Index(rest, list.Items.Count);
                    if (index < 0) output.WriteLine("[Host] no row '" + rest + "' in " + name);
                    else Guard(() => list.SelectedIndex = index);
                    break;
                default: output.WriteLine("[Host] unknown command '" + command + "'"); break;
            }
            return true;
        }

        static void Type(TextBox box, string text)
        {
            foreach (char c in text)
            {
                KeyEventArgs key = KeyEventArgs.For(c);
                box.RaiseKeyDown(key);
                if (!key.Handled) box.Text = c == '\b' ? box.Text.Substring(0, Math.Max(0, box.Text.Length - 1)) : box.Text + c;
            }
        }

        void Tap(object target)
        {
            var row = target as FrameworkElement;
            var list = row == null ? null : row.Parent as ItemsControl;
            if (list != null && list.Rows.Contains(row)) { list.SelectedIndex = list.Rows.IndexOf(row); return; }
            var button = target as Button;
            if (button != null) { if (button.IsEnabled) button.OnClick(); return; }
            ((UIElement)target).RaiseTap();
        }

        void Menu(string text)
        {
            IApplicationBar bar = Page.ApplicationBar;
            var item = bar == null || !bar.IsVisible ? null : bar.MenuItems.Cast<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == text);
            if (item == null) output.WriteLine("[Host] no menu item '" + text + "' on this page");
            else item.RaiseClick();
        }

        /// <summary>
        /// An element of the current page: by x:Name, else a visible button by its text; NAME#ROW is
        /// row ROW of the list NAME and NAME#ROW/N the Nth control (from 0) inside that row.
        /// </summary>
        object Find(string address)
        {
            string[] parts = address.Split('#');
            object found = Page.FindName(parts[0]) ?? Visible(Page).OfType<ContentControl>().FirstOrDefault(c => !(c is Page) && parts[0].Equals(c.Content as string));
            if (parts.Length == 1 || !(found is ItemsControl)) return parts.Length == 1 ? found : null;
            string[] rowAndControl = parts[1].Split('/');
            var rows = ((ItemsControl)found).Rows;
            int index = Index(rowAndControl[0], rows.Count);
            if (index < 0) return null;
            if (rowAndControl.Length == 1) return rows[index];
            var controls = Visible(rows[index]).Where(e => e is Control || e is Image).ToList();
            int control = Index(rowAndControl[1], controls.Count);
            return control < 0 ? null : controls[control];
        }

        /// <summary>The number TEXT when it is an index below COUNT, else -1.</summary>
        static int Index(string text, int count)
        {
            int index;
            return int.TryParse(text, out index) && index >= 0 && index < count ? index : -1;
        }

        static IEnumerable<FrameworkElement> Visible(FrameworkElement e)
        {
            if (e.Visibility == Visibility.Collapsed || e.Opacity == 0) yield break;
            yield return e;
            foreach (var c in e.ChildElements())
                foreach (var d in Visible(c)) yield return d;
        }

        /// <summary>The current page as text: its URI, then its visible elements in tree order.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            if (Closed || Page == null) return "[Host] no page is shown\n";
            sb.AppendLine(frame.Source.OriginalString);
            foreach (var c in Page.ChildElements()) Print(c, sb, "  ");
            if (Page.ApplicationBar != null && Page.ApplicationBar.IsVisible)
                sb.AppendLine("  [menu] " + string.Join(" | ", Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(i => i.Text)));
            return sb.ToString();
        }

        static void Print(FrameworkElement e, StringBuilder sb, string indent)
        {
            if (e.Visibility == Visibility.Collapsed || e.Opacity == 0) return;
            var items = e as ItemsControl;
            if (items != null)
            {
                sb.AppendLine(indent + Label(e) + "selected " + items.SelectedIndex + (e is Pivot ? ", items: " + string.Join(" | ", items.Items.OfType<PivotItem>().Select(p => p.Header)) : ""));
                if (e is Pivot || e is ListPicker) { foreach (var c in e.ChildElements()) Print(c, sb, indent + "  "); return; }
                for (int i = 0; i < items.Rows.Count; i++)
                    sb.AppendLine(indent + "  #" + i + " " + string.Join(" | ", Visible(items.Rows[i]).Select(Leaf).Where(t => t != null)));
                return;
            }
            string leaf = Leaf(e);
            if (leaf != null) sb.AppendLine(indent + Label(e) + leaf);
            if (e is Button) return;
            foreach (var c in e.ChildElements()) Print(c, sb, indent);
        }

        static string Label(FrameworkElement e) { return e.GetType().Name + (e.Name == null ? "" : " " + e.Name) + ": "; }

        /// <summary>What an element shows by itself, or null for a container.</summary>
        static string Leaf(FrameworkElement e)
        {
            var block = e as TextBlock;
            if (block != null) return block.Text + (block.Foreground == null ? "" : " {" + block.Foreground + "}");
            var box = e as TextBox;
            if (box != null) return "[" + box.Text + "]";
            var toggle = e as ToggleButton;
            if (toggle != null) return (toggle.IsChecked == true ? "(x) " : "( ) ") + toggle.Content;
            var button = e as Button;
            if (button != null) return "(" + button.Content + ")" + (button.IsEnabled ? "" : " disabled");
            var image = e as Image;
            if (image != null)
            {
                var bitmap = image.Source as BitmapImage;
                if (bitmap != null && bitmap.PixelWidth > 0) return "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight;
                return "image " + image.Width + "x" + image.Height + (bitmap != null && bitmap.UriSource != null ? " " + bitmap.UriSource : " (no picture)");
            }
            if (e is ProgressBar) return "progress";
            return null;
        }
    }
}
