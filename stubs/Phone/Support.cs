// Stand-in for the Windows Phone 8 SDK's System.Windows.Input, .Media, .Media.Imaging, .Data and
// .Threading (Silverlight): key and touch arguments, brushes and bitmaps, bindings and the UI
// thread's dispatcher. Nothing is drawn; a bitmap only reads its size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace System.Windows.Input
{
    public enum Key { Back = 1, Space = 18, D0 = 20, D1, D2, D3, D4, D5, D6, D7, D8, D9, Unknown = 255 }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
        public int PlatformKeyCode { get; internal set; }
        public bool Handled { get; set; }

        /// <summary>The key the phone's keyboard sends for a typed character.</summary>
        internal static KeyEventArgs For(char c)
        {
            if (c >= '0' && c <= '9') return new KeyEventArgs { Key = Key.D0 + (c - '0'), PlatformKeyCode = c };
            if (c == '\b') return new KeyEventArgs { Key = Key.Back, PlatformKeyCode = 8 };
            if (c == ' ') return new KeyEventArgs { Key = Key.Space, PlatformKeyCode = 32 };
            if (c == '.') return new KeyEventArgs { Key = Key.Unknown, PlatformKeyCode = 190 };
            if (c == '-') return new KeyEventArgs { Key = Key.Unknown, PlatformKeyCode = 189 };
            return new KeyEventArgs { Key = Key.Unknown, PlatformKeyCode = char.ToUpperInvariant(c) };
        }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs { }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject { }

    public abstract class Brush : DependencyObject { }

    /// <summary>A brush of one named or #hex colour, as XAML and bindings give it.</summary>
    public class SolidColorBrush : Brush
    {
        public string Color { get; set; }
        public override string ToString() { return Color; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public Uri UriSource { get; set; }
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        /// <summary>Reads the picture's size from its PNG header; nothing is decoded further.</summary>
        public void SetSource(Stream streamSource)
        {
            var header = new byte[24];
            int read = streamSource.Read(header, 0, header.Length);
            if (read < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
                throw new NotSupportedException("The stand-in reads PNG pictures only.");
            PixelWidth = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            PixelHeight = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
        }
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    /// <summary>
    /// One binding of an element's property to a path of its DataContext. It follows the source
    /// (INotifyPropertyChanged or a dependency property); TwoWay writes the target's changes back.
    /// </summary>
    internal class BindingExpression
    {
        readonly FrameworkElement target;
        readonly PropertyInfo property;
        readonly Binding binding;
        object source;
        bool updating;

        public BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
            target.ValueChanged += TargetChanged;
        }

        public void Refresh()
        {
            object context = target.DataContext;
            if (!ReferenceEquals(context, source))
            {
                Listen(source, false);
                source = context;
                Listen(source, true);
            }
            object value = source;
            if (source != null && !string.IsNullOrEmpty(binding.Path) && binding.Path != ".")
            {
                PropertyInfo p = source.GetType().GetProperty(binding.Path);
                value = p == null ? null : p.GetValue(source, null);
            }
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            updating = true;
            try { property.SetValue(target, XamlLoader.ConvertValue(value, property.PropertyType), null); }
            finally { updating = false; }
        }

        void Listen(object o, bool on)
        {
            var notifying = o as INotifyPropertyChanged;
            if (notifying != null)
            {
                if (on) notifying.PropertyChanged += SourceChanged; else notifying.PropertyChanged -= SourceChanged;
            }
            var dependency = o as DependencyObject;
            if (dependency != null)
            {
                if (on) dependency.ValueChanged += SourceValueChanged; else dependency.ValueChanged -= SourceValueChanged;
            }
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e) { SourceValueChanged(e.PropertyName); }

        void SourceValueChanged(string name)
        {
            if (string.IsNullOrEmpty(name) || name == binding.Path) Refresh();
        }

        void TargetChanged(string name)
        {
            if (updating || binding.Mode != BindingMode.TwoWay || name != property.Name || source == null) return;
            PropertyInfo p = source.GetType().GetProperty(binding.Path);
            object value = property.GetValue(target, null);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, p.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            p.SetValue(source, XamlLoader.ConvertValue(value, p.PropertyType), null);
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's queue: work posted from any thread runs, in order, when the host pumps it on
    /// the UI thread. Outstanding counts work that will post later (a download under way).
    /// </summary>
    public class Dispatcher
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly object gate = new object();
        int outstanding;

        public static Dispatcher Current { get; internal set; }

        public void BeginInvoke(Action a)
        {
            lock (gate) { queue.Enqueue(a); Monitor.PulseAll(gate); }
        }

        internal void BeginWork() { lock (gate) outstanding++; }

        internal void EndWork(Action a)
        {
            lock (gate) { outstanding--; queue.Enqueue(a); Monitor.PulseAll(gate); }
        }

        /// <summary>Runs queued work until none is left; with waitMs, also waits that long at most for work under way.</summary>
        public void Pump(int waitMs = 0)
        {
            DateTime until = DateTime.UtcNow.AddMilliseconds(waitMs);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (queue.Count == 0 && outstanding > 0 && DateTime.UtcNow < until)
                        Monitor.Wait(gate, 50);
                    if (queue.Count == 0) return;
                    next = queue.Dequeue();
                }
                next();
            }
        }
    }
}
