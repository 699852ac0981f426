// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit, not served by the package registry): the
// IntegerUpDown control, a text box with up/down buttons holding an int? kept between Minimum and Maximum,
// raising ValueChanged. Only the members the parts use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue),
                (d, v) => ((UpDownBase<T>)d).CoerceValueCore((T)v)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int MaxLength { get; set; }

        protected TextBox TextBox { get; private set; }

        protected UpDownBase()
        {
            TextBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            TextBox.LostFocus += (s, e) => CommitText();
            TextBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) CommitText(); };
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            up.Click += (s, e) => OnIncrement();
            down.Click += (s, e) => OnDecrement();
            var buttons = new UniformGrid { Columns = 1, Children = { up, down } };
            DockPanel.SetDock(buttons, Dock.Right);
            Content = new DockPanel { Children = { buttons, TextBox } };
        }

        private void CommitText()
        {
            Value = ConvertTextToValue(TextBox.Text);
            TextBox.Text = Convert.ToString(Value);
        }

        protected abstract void OnIncrement();
        protected abstract void OnDecrement();
        protected abstract T ConvertTextToValue(string text);

        protected virtual T CoerceValueCore(T value)
        {
            return value;
        }

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            TextBox.Text = Convert.ToString(newValue);
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase<int?>
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Steps by a fixed 1, unlike the toolkit's IntegerUpDown, whose step comes from its
        /// Increment property.
        /// </summary>
        protected override void OnIncrement()
        {
            Value = (Value ?? 0) < Maximum ? (Value ?? 0) + 1 : Maximum;
        }

        protected override void OnDecrement()
        {
            Value = (Value ?? 0) > Minimum ? (Value ?? 0) - 1 : Minimum;
        }

        protected override int? ConvertTextToValue(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : (int?)null;
        }

        protected override int? CoerceValueCore(int? value)
        {
            return value.HasValue ? Math.Max(Minimum, Math.Min(Maximum, value.Value)) : value;
        }
    }
}
