// Stand-in for the Windows Phone 8 SDK's System.Windows core (Silverlight): dependency properties,
// elements with their tree, resources, the Application object and MessageBox. Nothing is rendered:
// the stand-in keeps the element tree, its values and its events; stubs/Host prints it as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class PropertyMetadata
    {
        public object DefaultValue { get; private set; }
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
    }

    public class DependencyProperty
    {
        public string Name { get; private set; }
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }
    }

    /// <summary>Holds dependency property values and tells bindings when a property changes.</summary>
    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>Raised with the property's name when a value changes (bindings listen).</summary>
        internal event Action<string> ValueChanged;

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value)) Changed(dp.Name);
        }

        internal void Changed(string name)
        {
            if (ValueChanged != null) ValueChanged(name);
        }
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public UIElement() { Opacity = 1.0; }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }

        public event KeyEventHandler KeyDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;

        internal void RaiseKeyDown(KeyEventArgs e) { if (KeyDown != null) KeyDown(this, e); }

        internal void RaiseTap()
        {
            if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, new MouseButtonEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        bool hasDataContext;
        ResourceDictionary resources;
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();
        /// <summary>The names registered by the XAML that built this element (set on roots).</summary>
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public FrameworkElement Parent { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary { Fallback = () => Application.Current == null ? Theme.Resources : Application.Current.Resources }); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded;

        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent == null ? null : Parent.DataContext; }
            set { dataContext = value; hasDataContext = true; RefreshBindings(); }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found)) return found;
            }
            return null;
        }

        /// <summary>The elements directly below this one in the tree.</summary>
        internal virtual IEnumerable<FrameworkElement> ChildElements() { return Enumerable.Empty<FrameworkElement>(); }

        internal void Adopt(FrameworkElement child)
        {
            if (child == null) return;
            child.Parent = this;
            child.RefreshBindings();
        }

        /// <summary>Re-reads every binding of this element and its descendants (DataContext changed).</summary>
        internal void RefreshBindings()
        {
            foreach (var b in Bindings.ToList()) b.Refresh();
            foreach (var c in ChildElements().ToList()) c.RefreshBindings();
        }

        internal void RaiseLoaded()
        {
            foreach (var c in ChildElements().ToList()) c.RaiseLoaded();
            OnLoaded();
            if (Loaded != null) Loaded(this, new RoutedEventArgs());
        }

        internal virtual void OnLoaded() { }
    }

    /// <summary>A resource dictionary; a key it lacks is looked up in its fallback (app, then theme).</summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        internal Func<ResourceDictionary> Fallback;

        public new object this[object key]
        {
            get
            {
                object v;
                if (TryGetValue(key, out v)) return v;
                var fallback = Fallback == null ? null : Fallback();
                return fallback == null || fallback == this ? null : fallback[key];
            }
            set { base[key] = value; }
        }
    }

    /// <summary>The phone's dark theme resources, the last place a resource is looked up.</summary>
    internal static class Theme
    {
        public static readonly ResourceDictionary Resources = new ResourceDictionary
        {
            { "PhoneLightThemeVisibility", Visibility.Collapsed },
            { "PhoneDarkThemeVisibility", Visibility.Visible },
        };
    }

    public class DataTemplate : DependencyObject
    {
        internal Func<FrameworkElement> Build;

        public DependencyObject LoadContent() { return Build(); }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        readonly Settings settings = new Settings();
        public Settings Settings { get { return settings; } }
    }

    public class Application
    {
        readonly SilverlightHost host = new SilverlightHost();
        readonly ResourceDictionary resources = new ResourceDictionary { Fallback = () => Theme.Resources };
        readonly List<object> lifetimeObjects = new List<object>();

        public static Application Current { get; private set; }

        public Application() { Current = this; }

        public SilverlightHost Host { get { return host; } }
        public ResourceDictionary Resources { get { return resources; } }
        public IList ApplicationLifetimeObjects { get { return lifetimeObjects; } }
        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Lets the host report an exception that escaped the app's code, as the phone does.</summary>
        public bool RaiseUnhandledException(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = ex };
            if (UnhandledException != null) UnhandledException(this, e);
            return e.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>Prints the message; an OKCancel question takes its answer from the host's next input line.</summary>
    public static class MessageBox
    {
        /// <summary>Set by the host: where a message goes and where the answer comes from.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static Func<string> ReadAnswer = Console.ReadLine;

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Output("[MessageBox] " + caption + ": " + messageBoxText);
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            Output("[MessageBox] answer ok or cancel");
            string answer = ReadAnswer();
            return answer != null && answer.Trim().Equals("ok", StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Resources
{
    /// <summary>Named by the app's using lines; no member of it is called.</summary>
    public class StreamResourceInfo { }
}
