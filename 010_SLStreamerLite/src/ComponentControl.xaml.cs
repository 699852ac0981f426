namespace SLStreamerLite
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using SLGraphClient;

  /// <summary>
  /// Interaction logic for ComponentControl.xaml
  /// </summary>
  public partial class ComponentControl : UserControl
  {
    /// <summary>
    /// Name property
    /// </summary>
    public static readonly DependencyProperty ComponentNameProperty =
      DependencyProperty.Register("ComponentName", typeof(string), typeof(ComponentControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// Component info property.
    /// </summary>
    public static readonly DependencyProperty ComponentInfoProperty =
      DependencyProperty.Register("ComponentInfo", typeof(string), typeof(ComponentControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// This control never adds to this list itself; callers fill it through ConnectionControls.
    /// </summary>
    private List<ConnectionControl> connectionControls = new List<ConnectionControl>();
    private ISLGComponent component;

    /// <summary>
    /// Initializes a new instance of the <see cref="ComponentControl"/> class.
    /// </summary>
    /// <param name="component">The component.</param>
    public ComponentControl(ISLGComponent component)
    {
      InitializeComponent();

      this.component = component;

      // Must run after the component is assigned, because UpdateTex reads it; a null component
      // throws here.
      this.UpdateTex();

      // Logical and keyboard focus both toggle the dashed selection rectangle, so a selection made
      // by either route shows the same way.
      this.GotFocus += new RoutedEventHandler(this.onGotFocus);
      this.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.onGotKeyboardFocus);
      this.LostFocus += new RoutedEventHandler(this.onLostFocus);
      this.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.onLostKeyboardFocus);
    }

    /// <summary>
    /// Gets or sets the name of the component.
    /// </summary>
    public string ComponentName
    {
      get { return (string)GetValue(ComponentNameProperty); }
      set { SetValue(ComponentNameProperty, value); }
    }

    /// <summary>
    /// Gets or sets the info of the component.
    /// </summary>
    public string ComponentInfo
    {
      get { return (string)GetValue(ComponentInfoProperty); }
      set { SetValue(ComponentInfoProperty, value); }
    }

    /// <summary>
    /// Gets the connection components.
    /// </summary>
    public List<ConnectionControl> ConnectionControls
    {
      get
      {
        return this.connectionControls;
      }
    }

    /// <summary>
    /// Gets the ISLGComponent, bonded with the component control.
    /// </summary>
    public ISLGComponent Component
    {
      get
      {
        return this.component;
      }
    }

    /// <summary>
    /// Fires when component control receives focus and prop button pressed of mouse dbl click.
    /// </summary>
    public event EventHandler OnPropertiesEvent;

    private void onLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      selectionRect.Visibility = Visibility.Hidden;
    }

    private void onGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      selectionRect.Visibility = Visibility.Visible;
    }

    private void onLostFocus(object sender, RoutedEventArgs e)
    {
      selectionRect.Visibility = Visibility.Hidden;
    }

    private void onGotFocus(object sender, RoutedEventArgs e)
    {
      selectionRect.Visibility = Visibility.Visible;
    }

    private void onMouseUp(object sender, MouseButtonEventArgs e)
    {
      // Focusable="True" in the XAML is what lets a click focus the control and show the selection
      // rectangle.
      this.Focus();
    }

    /// <summary>
    /// Handles properties menu item click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void onProperties(object sender, RoutedEventArgs e)
    {
      // The event is raised without a null check, so a handler must be subscribed before the menu
      // item or a double click is used.
      this.OnPropertiesEvent(this, null);
      // Focus is taken back after the handler returns, for example after a properties dialog
      // closes.
      this.Focus();
    }

    /// <summary>
    /// Handles mouse double click; fires OnProperties event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
    private void onMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      this.OnPropertiesEvent(this, null);
      this.Focus();
    }

    /// <summary>
    /// Updates name, info and rect state icon.
    /// </summary>
    internal void UpdateTex()
    {
      // The displayed name is whatever the component's ToString returns.
      this.ComponentName = this.component.ToString();
      this.ComponentInfo = this.component.BriefInfo;

      // Initialized components are filled AliceBlue and others Coral. Call this again after the
      // component's state changes so the colour and text refresh.
      if (true == this.component.IsInitialized)
      {
        this.innerRect.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
      }
      else
      {
        this.innerRect.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Coral);
      }
    }
  }
}
