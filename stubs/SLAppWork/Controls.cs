// Stand-in for SLAppWork's WPF controls (in-house library, not in the repository, not served): StarPanel
// (children side by side in equal shares), Selector (shows only its SelectedItem child), ContextMenuButton
// (opens its context menu on click), and the list items ComplexListItem (a row of elements with a Label)
// and ClosableListItem (the same with a close button).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SLAppWork
{
    public class StarPanel : Panel
    {
        protected override Size MeasureOverride(Size available)
        {
            int n = Math.Max(1, InternalChildren.Count);
            Size each = new Size(available.Width / n, available.Height);
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(each);
                width += child.DesiredSize.Width;
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size final)
        {
            int n = Math.Max(1, InternalChildren.Count);
            double width = final.Width / n;
            for (int i = 0; i < InternalChildren.Count; i++)
                InternalChildren[i].Arrange(new Rect(i * width, 0, width, final.Height));
            return final;
        }
    }

    public class Selector : Grid
    {
        private object _selected;

        public object SelectedItem
        {
            get { return _selected; }
            set
            {
                _selected = value;
                foreach (UIElement child in Children)
                    child.Visibility = child == value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

    public class ContextMenuButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            if (ContextMenu == null)
                return;
            ContextMenu.PlacementTarget = this;
            ContextMenu.Placement = PlacementMode.Bottom;
            ContextMenu.IsOpen = true;
        }
    }

    public class ComplexListItem : ListBoxItem
    {
        public readonly UIElementCollection Panel;
        public readonly Label Label = new Label();

        public ComplexListItem()
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(Label);
            Panel = row.Children;
            Content = row;
        }
    }

    public class ClosableListItem : ComplexListItem
    {
        /// <summary>Raised with this item when its close button is clicked.</summary>
        public event Action<object> CloseClick;

        public ClosableListItem()
        {
            var close = new Button { Content = "x", Margin = new Thickness(4, 0, 0, 0) };
            close.Click += (s, e) =>
            {
                if (CloseClick != null)
                    CloseClick(this);
            };
            Panel.Add(close);
        }
    }
}
