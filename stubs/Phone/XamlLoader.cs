// Stand-in for the phone runtime's XAML reader behind Application.LoadComponent: builds the element
// tree of an embedded .xaml onto its component. Attributes set properties (styling and layout ones
// the stand-in has no property for are ignored), event attributes wire to the root's methods,
// x:Name registers for FindName, property elements, {StaticResource}, {Binding} and DataTemplates
// are honoured.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// The platform's XAML reader rejects an x:Class that differs from the component's type, and it
    /// throws on an unresolved resource URI. This stub checks neither: it reads whatever resource
    /// matches the path and applies it to any object passed in.
    /// </summary>
    internal static class XamlLoader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Imaging" };
        static readonly object Missing = new object();

        /// <summary>What one XAML file's build shares: its root (whose methods handle events) and its names.</summary>
        class Context
        {
            public object Root;
            public Assembly App;
            public Dictionary<string, object> Names;
            public List<object> Ancestors = new List<object>();
        }

        public static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            int component_ = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component_ >= 0) path = path.Substring(component_ + ";component/".Length);
            Assembly app = component.GetType().Assembly;
            XElement root = Read(app, path.TrimStart('/'));
            var ctx = new Context { Root = component, App = app, Names = new Dictionary<string, object>() };
            var element = component as FrameworkElement;
            if (element != null) element.NameScope = ctx.Names;
            Apply(root, component, ctx);
        }

        /// <summary>The x:Class of the page at a path of the app, as the frame creates it.</summary>
        public static Type ClassOf(string path)
        {
            Assembly app = Application.Current.GetType().Assembly;
            string name = (string)Read(app, path).Attribute(XName.Get("Class", XamlNs));
            return app.GetType(name, true);
        }

        static XElement Read(Assembly app, string path)
        {
            Stream stream = app.GetManifestResourceStream(path);
            if (stream == null) throw new IOException("No XAML resource '" + path + "' in " + app.GetName().Name + ".");
            using (stream) return XDocument.Load(stream).Root;
        }

        static object Create(XElement e, Context ctx)
        {
            Type type = TypeOf(e.Name, ctx);
            if (type == typeof(DataTemplate))
            {
                XElement content = e.Elements().First();
                var template = new DataTemplate();
                var ancestors = new List<object>(ctx.Ancestors);
                template.Build = () => (FrameworkElement)Create(content, new Context { Root = ctx.Root, App = ctx.App, Ancestors = new List<object>(ancestors) });
                NameAndKey(e, template, ctx);
                return template;
            }
            object instance = Activator.CreateInstance(type);
            Apply(e, instance, ctx);
            return instance;
        }

        static Type TypeOf(XName name, Context ctx)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> candidates;
            if (ns == PresentationNs) candidates = PresentationNamespaces.Select(n => n + "." + name.LocalName);
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                candidates = new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName };
            else throw new InvalidOperationException("Unknown XAML namespace '" + ns + "'.");
            foreach (string full in candidates)
            {
                Type t = typeof(XamlLoader).Assembly.GetType(full) ?? ctx.App.GetType(full);
                if (t != null) return t;
            }
            throw new InvalidOperationException("The stand-in has no type for XAML element '" + name.LocalName + "'.");
        }

        static string NameAndKey(XElement e, object instance, Context ctx)
        {
            string name = (string)e.Attribute(XName.Get("Name", XamlNs)) ?? (string)e.Attribute("Name");
            var element = instance as FrameworkElement;
            if (name != null)
            {
                if (element != null) element.Name = name;
                if (ctx.Names != null) ctx.Names[name] = instance;
            }
            return (string)e.Attribute(XName.Get("Key", XamlNs)) ?? name;
        }

        static void Apply(XElement e, object instance, Context ctx)
        {
            NameAndKey(e, instance, ctx);
            ctx.Ancestors.Add(instance);
            try
            {
                foreach (XAttribute a in e.Attributes())
                {
                    // Attributes whose name contains a dot, such as an attached Grid.Row, are
                    // dropped here. The platform's XAML reader applies attached properties to the
                    // element.
                    if (a.IsNamespaceDeclaration || a.Name.NamespaceName == XamlNs || a.Name.LocalName == "Name" || a.Name.LocalName.Contains(".")) continue;
                    SetAttribute(instance, a.Name.LocalName, a.Value, ctx);
                }
                foreach (XElement child in e.Elements())
                {
                    if (child.Name.LocalName.Contains(".")) SetPropertyElement(instance, child, ctx);
                    else AddContent(instance, Create(child, ctx));
                }
            }
            finally { ctx.Ancestors.RemoveAt(ctx.Ancestors.Count - 1); }
        }

        static PropertyInfo PropertyOf(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static void SetAttribute(object instance, string name, string value, Context ctx)
        {
            EventInfo ev = instance.GetType().GetEvent(name);
            if (ev != null)
            {
                MethodInfo handler = ctx.Root.GetType().GetMethod(value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (handler == null) throw new InvalidOperationException("No handler '" + value + "' for event " + name + " on " + ctx.Root.GetType().FullName + ".");
                ev.AddEventHandler(instance, Delegate.CreateDelegate(ev.EventHandlerType, ctx.Root, handler));
                return;
            }
            PropertyInfo p = PropertyOf(instance.GetType(), name);
            // An attribute that names no writable property is skipped silently here. The
            // platform's XAML reader raises a parse error for an unknown property instead.
            if (p == null || !p.CanWrite) return;
            object v = Markup(value, ctx);
            // A StaticResource key that no ancestor, the application or the theme holds leaves the
            // property unset in this stub. The platform's reader throws a parse error for an
            // unresolved resource.
            if (v == Missing) return;
            var binding = v as Binding;
            if (binding != null)
            {
                var element = (FrameworkElement)instance;
                var expression = new BindingExpression(element, p, binding);
                element.Bindings.Add(expression);
                expression.Refresh();
                return;
            }
            p.SetValue(instance, ConvertValue(v, p.PropertyType), null);
        }

        /// <summary>Reads {StaticResource k}, {Binding ...} and {x:Null}; other text stays as it is.</summary>
        static object Markup(string value, Context ctx)
        {
            if (!value.StartsWith("{", StringComparison.Ordinal)) return value;
            string body = value.Substring(1, value.Length - 2).Trim();
            int space = body.IndexOf(' ');
            string kind = space < 0 ? body : body.Substring(0, space);
            string rest = space < 0 ? "" : body.Substring(space + 1).Trim();
            if (kind == "x:Null") return null;
            if (kind == "StaticResource") return Resource(rest, ctx);
            // Only x:Null, StaticResource and Binding are read. Any other markup extension throws,
            // as does the "{}" escape for literal text, which the platform's reader would accept.
            if (kind != "Binding") throw new InvalidOperationException("The stand-in does not read markup '" + value + "'.");
            var binding = new Binding();
            foreach (string part in SplitTopLevel(rest))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) { binding.Path = part; continue; }
                string key = part.Substring(0, eq).Trim(), v = part.Substring(eq + 1).Trim();
                if (key == "Path") binding.Path = v;
                else if (key == "Mode") binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v);
                else if (key == "Converter") binding.Converter = (IValueConverter)Markup(v, ctx);
                else if (key == "ConverterParameter") binding.ConverterParameter = v;
            }
            return binding;
        }

        static IEnumerable<string> SplitTopLevel(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0))
                {
                    string part = s.Substring(start, i - start).Trim();
                    if (part.Length > 0) yield return part;
                    start = i + 1;
                }
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
            }
        }

        static object Resource(string key, Context ctx)
        {
            for (int i = ctx.Ancestors.Count - 1; i >= 0; i--)
            {
                var element = ctx.Ancestors[i] as FrameworkElement;
                if (element != null && element.Resources.ContainsKey(key)) return element.Resources[key];
            }
            object found = Application.Current == null ? Theme.Resources[key] : Application.Current.Resources[key];
            return found ?? Missing;
        }

        static void SetPropertyElement(object instance, XElement e, Context ctx)
        {
            string name = e.Name.LocalName.Substring(e.Name.LocalName.IndexOf('.') + 1);
            PropertyInfo p = PropertyOf(instance.GetType(), name);
            if (p == null) return;
            object current = p.GetValue(instance, null);
            var dictionary = current as ResourceDictionary;
            if (dictionary != null)
            {
                foreach (XElement child in e.Elements())
                {
                    object value = Create(child, ctx);
                    dictionary[(string)child.Attribute(XName.Get("Key", XamlNs)) ?? (string)child.Attribute(XName.Get("Name", XamlNs))] = value;
                }
                return;
            }
            var list = current as IList;
            if (list != null && !p.CanWrite)
            {
                foreach (XElement child in e.Elements()) list.Add(Create(child, ctx));
                return;
            }
            p.SetValue(instance, ConvertValue(Create(e.Elements().First(), ctx), p.PropertyType), null);
        }

        static void AddContent(object parent, object child)
        {
            var panel = parent as Panel;
            if (panel != null) { panel.AddChild((FrameworkElement)child); return; }
            var items = parent as ItemsControl;
            if (items != null) { items.AddItem(child); return; }
            var content = parent as ContentControl;
            if (content != null) { content.Content = child; return; }
            throw new InvalidOperationException("A " + parent.GetType().Name + " holds no " + child.GetType().Name + ".");
        }

        /// <summary>Converts XAML text or a bound value to a property's type.</summary>
        public static object ConvertValue(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            string s = value as string;
            if (s == null) return target == typeof(string) ? value.ToString() : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            if (target.IsEnum) return Enum.Parse(target, s, true);
            if (target == typeof(double)) return s == "Auto" || s == "*" ? double.NaN : double.Parse(s, CultureInfo.InvariantCulture);
            if (target == typeof(Brush)) return new SolidColorBrush { Color = s };
            if (target == typeof(ImageSource)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (target == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
        }
    }
}
