// Stand-in for the Windows Phone 8 SDK's System.Windows.Controls (Silverlight): panels, text,
// buttons, images and lists as plain objects with their values and events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Control() { IsEnabled = true; }
        public bool IsEnabled { get; set; }
    }

    public class Panel : FrameworkElement
    {
        readonly List<UIElement> children = new List<UIElement>();
        public Brush Background { get; set; }
        /// <summary>
        /// Children hands out the plain list, so a child added through it gets no parent here,
        /// whereas in Silverlight adding to Panel.Children makes the panel the child's parent;
        /// AddChild does that step.
        /// </summary>
        public IList<UIElement> Children { get { return children; } }

        internal void AddChild(FrameworkElement child) { children.Add(child); Adopt(child); }
        internal override IEnumerable<FrameworkElement> ChildElements() { return children.OfType<FrameworkElement>(); }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value as FrameworkElement); }
        }
        internal override IEnumerable<FrameworkElement> ChildElements()
        {
            var element = content as FrameworkElement;
            return element == null ? Enumerable.Empty<FrameworkElement>() : new[] { element };
        }
    }

    public class UserControl : ContentControl { }

    public class ScrollViewer : ContentControl { }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        internal virtual void OnClick() { if (Click != null) Click(this, new RoutedEventArgs()); }
    }

    public class TextBlock : FrameworkElement
    {
        string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
        public Brush Foreground { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        string text = "";
        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (value == text) return;
                text = value;
                Changed("Text");
                if (TextChanged != null) TextChanged(this, new TextChangedEventArgs());
            }
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : Control { }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// A list of items, from Items or from ItemsSource (following an ObservableCollection), with one
    /// row per item built from ItemTemplate and the item as the row's DataContext.
    /// </summary>
    public class ItemsControl : Control
    {
        readonly List<object> items = new List<object>();
        readonly List<FrameworkElement> rows = new List<FrameworkElement>();
        IEnumerable itemsSource;
        int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public DataTemplate ItemTemplate { get; set; }
        /// <summary>
        /// Items stays writable while ItemsSource is set, and the next rebuild overwrites it from
        /// the source; Silverlight instead throws InvalidOperationException when Items is changed
        /// while ItemsSource is in use.
        /// </summary>
        public IList Items { get { return items; } }
        /// <summary>The rows built for the items, in order.</summary>
        internal IList<FrameworkElement> Rows { get { return rows; } }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                var now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += SourceChanged;
                Rebuild();
            }
        }

        /// <summary>
        /// In Silverlight selection belongs to Selector, which ListBox derives from, and a plain
        /// ItemsControl has no SelectedIndex; here every ItemsControl has one.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                RaiseSelectionChanged();
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
        }

        /// <summary>Selects without raising SelectionChanged (a pivot's first item).</summary>
        internal void SelectSilently(int index) { selectedIndex = index; }

        internal void RaiseSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs());
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) { Rebuild(); }

        /// <summary>Builds the rows anew from the items; a selection the items no longer hold is cleared.</summary>
        void Rebuild()
        {
            object selected = SelectedItem;
            if (itemsSource != null)
            {
                items.Clear();
                items.AddRange(itemsSource.Cast<object>());
            }
            rows.Clear();
            foreach (object item in items) rows.Add(BuildRow(item));
            int kept = selected == null ? -1 : items.IndexOf(selected);
            if (kept == -1 && selectedIndex != -1) SelectedIndex = -1; else selectedIndex = kept;
            OnItemsChanged();
        }

        internal virtual void OnItemsChanged() { }

        internal FrameworkElement BuildRow(object item)
        {
            var element = item as FrameworkElement;
            if (element == null)
            {
                element = ItemTemplate != null ? (FrameworkElement)ItemTemplate.LoadContent() : new TextBlock { Text = item == null ? "" : item.ToString() };
                element.DataContext = item;
            }
            Adopt(element);
            return element;
        }

        internal void AddItem(object item)
        {
            items.Add(item);
            rows.Add(BuildRow(item));
            OnItemsChanged();
        }

        internal override IEnumerable<FrameworkElement> ChildElements() { return rows; }
    }

    public class ListBox : ItemsControl { }

    public abstract class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : Button
    {
        bool? isChecked = false;
        /// <summary>
        /// Setting IsChecked raises no Checked or Unchecked event, and a tap on a plain
        /// ToggleButton only raises Click without flipping IsChecked, unlike Silverlight, where a
        /// click toggles the state and raises those events.
        /// </summary>
        public bool? IsChecked { get { return isChecked; } set { isChecked = value; if (value == true) OnChecked(); } }
        internal virtual void OnChecked() { }
    }
}

namespace System.Windows.Controls
{
    /// <summary>A radio button: a tap checks it and unchecks the others of its group under the same root.</summary>
    public class RadioButton : Primitives.ToggleButton
    {
        public string GroupName { get; set; }

        internal override void OnClick() { IsChecked = true; base.OnClick(); }

        internal override void OnChecked()
        {
            FrameworkElement root = this;
            while (root.Parent != null) root = root.Parent;
            foreach (var other in Descendants(root).OfType<RadioButton>())
                if (other != this && other.IsChecked == true && other.GroupName == GroupName && (GroupName != null || other.Parent == Parent))
                    other.IsChecked = false;
        }

        static IEnumerable<FrameworkElement> Descendants(FrameworkElement e)
        {
            yield return e;
            foreach (var c in e.ChildElements())
                foreach (var d in Descendants(c)) yield return d;
        }
    }
}
