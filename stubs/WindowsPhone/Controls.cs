/*
 * Stand-in for the phone platform: System.Windows.Controls and .Controls.Primitives of Silverlight
 * for Windows Phone 7, headless: elements keep their values and children, an ItemsControl makes one
 * element per item from its ItemTemplate, and events are raised when the host acts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        /// <summary>
        /// This does nothing and always returns true, whereas Silverlight's Focus moves the focus,
        /// raises GotFocus, and returns false when the control cannot take the focus.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return new[] { content as FrameworkElement }.Where(c => c != null); }
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return new[] { content as FrameworkElement }.Where(c => c != null); }
        }
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text starts as null in this stub, whereas Silverlight's TextBlock.Text starts as an
        /// empty string.
        /// </summary>
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";

        /// <summary>
        /// SelectAll has an empty body in this stub, whereas Silverlight's SelectAll selects the
        /// whole text of the box.
        /// </summary>
        public void SelectAll()
        {
        }
    }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; }

        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private List<FrameworkElement> itemElements;

        public ItemsControl()
        {
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)itemsSource).CollectionChanged -= Items_CollectionChanged;
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)itemsSource).CollectionChanged += Items_CollectionChanged;
                OnItemsChanged();
            }
        }

        internal List<object> ItemList
        {
            get { return (itemsSource ?? Items).Cast<object>().ToList(); }
        }

        // Made when they are first needed after the items change.
        internal List<FrameworkElement> ItemElements
        {
            get { return itemElements ?? (itemElements = ItemList.Select(CreateItemElement).ToList()); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return ItemElements; }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnItemsChanged();
        }

        internal virtual void OnItemsChanged()
        {
            itemElements = null;
        }

        private FrameworkElement CreateItemElement(object item)
        {
            FrameworkElement element = item as FrameworkElement;
            if (element == null)
            {
                element = ItemTemplate != null ? (FrameworkElement)ItemTemplate.LoadContent() : new TextBlock { Text = item?.ToString() };
                element.DataContext = item;
            }
            Adopt(element);
            return element;
        }
    }

    /// <summary>
    /// Silverlight's SelectionMode also has Extended, which this stub lacks.
    /// </summary>
    public enum SelectionMode { Single, Multiple }

    public class ListBox : Selector
    {
        internal readonly List<object> selectedItems = new List<object>();

        public SelectionMode SelectionMode { get; set; }

        // A multiple-selection ListBox toggles the item; a single one selects it.
        internal void Choose(int index)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                SelectedIndex = index;
                return;
            }
            object item = ItemList[index];
            bool chosen = selectedItems.Remove(item);
            if (!chosen)
                selectedItems.Add(item);
            RaiseSelectionChanged(chosen ? new[] { item } : new object[0], chosen ? new object[0] : new[] { item });
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Any index is accepted here, and one outside the items just gives a null
                // SelectedItem, whereas Silverlight throws ArgumentOutOfRangeException for an
                // index below -1 or not less than the item count.
                if (value == selectedIndex)
                    return;
                object removed = SelectedItem;
                selectedIndex = value;
                object added = SelectedItem;
                RaiseSelectionChanged(removed == null ? new object[0] : new[] { removed }, added == null ? new object[0] : new[] { added });
            }
        }

        public object SelectedItem
        {
            get
            {
                List<object> items = ItemList;
                return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null;
            }
        }

        internal void RaiseSelectionChanged(IList removedItems, IList addedItems)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removedItems, addedItems));
        }
    }
}
