// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the XAML namespace mapping, the routed-event
// types and the plain controls Lorvanex.UI uses. Each control is its WPF counterpart and works as that does.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.Legend;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Gauge")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Legend")]

namespace Telerik.Windows
{
    /// <summary>Event data of a Telerik routed event.</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs() { }
        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    /// <summary>Handler of a Telerik routed event.</summary>
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    /// <summary>A push button.</summary>
    public class RadButton : Button { }

    /// <summary>A button shown as a link.</summary>
    public class RadHyperlinkButton : Button { }

    /// <summary>A two-state button.</summary>
    public class RadToggleButton : ToggleButton { }

    /// <summary>A toggle button shown as a switch.</summary>
    public class RadToggleSwitchButton : ToggleButton { }

    /// <summary>A drop-down list.</summary>
    public class RadComboBox : ComboBox { }

    /// <summary>A text box (its watermark is not used).</summary>
    public class RadWatermarkTextBox : TextBox { }

    /// <summary>A menu bar.</summary>
    public class RadMenu : Menu { }

    /// <summary>A menu entry whose Click carries <see cref="RadRoutedEventArgs"/>.</summary>
    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { this.AddHandler(ClickEvent, value); }
            remove { this.RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            this.RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }

    /// <summary>Shows its content; while busy it is disabled and half transparent.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)this.GetValue(IsBusyProperty); }
            set { this.SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadBusyIndicator indicator = (RadBusyIndicator)d;
            indicator.IsEnabled = !(bool)e.NewValue;
            indicator.Opacity = (bool)e.NewValue ? 0.6 : 1.0;
        }
    }

    /// <summary>Event data of <see cref="RadNumericUpDown.ValueChanged"/>.</summary>
    public class RadRangeBaseValueChangedEventArgs : EventArgs
    {
        public RadRangeBaseValueChangedEventArgs(double? oldValue, double? newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public double? OldValue { get; }
        public double? NewValue { get; }
    }

    /// <summary>A text box holding a number; typing a number sets <see cref="Value"/>.</summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown), new PropertyMetadata(null, OnValueChanged));

        public double? Value
        {
            get { return (double?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double value;
            if (double.TryParse(this.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                this.Value = value;
            }
            else if (this.Text.Length == 0)
            {
                this.Value = null;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown upDown = (RadNumericUpDown)d;
            double? value = (double?)e.NewValue;
            string text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            double shown;
            bool sameNumber = double.TryParse(upDown.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out shown) && value == shown;
            if (!sameNumber && upDown.Text != text)
            {
                upDown.Text = text;
            }

            upDown.ValueChanged?.Invoke(upDown, new RadRangeBaseValueChangedEventArgs((double?)e.OldValue, value));
        }
    }

    /// <summary>A drop-down of palette colours; choosing one sets <see cref="SelectedColor"/>.</summary>
    public class RadColorPicker : ComboBox
    {
        public Color SelectedColor { get; set; }

        public IEnumerable MainPaletteItemsSource
        {
            get { return this.ItemsSource; }
            set { this.ItemsSource = value; }
        }

        public event EventHandler SelectedColorChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (this.SelectedItem is Color)
            {
                this.SelectedColor = (Color)this.SelectedItem;
                this.SelectedColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A folder chooser (wraps <see cref="Microsoft.Win32.OpenFolderDialog"/>).</summary>
    public class RadOpenFolderDialog
    {
        public ContentControl Owner { get; set; }
        public bool Multiselect { get; set; }
        public bool RestoreDirectory { get; set; }
        public bool? DialogResult { get; private set; }
        public string FileName { get; private set; }

        public void ShowDialog()
        {
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog { Multiselect = this.Multiselect };
            Window owner = this.Owner as Window ?? (this.Owner != null ? Window.GetWindow(this.Owner) : null);
            this.DialogResult = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            this.FileName = dialog.FolderName;
        }
    }

    /// <summary>A small line chart (renderer stand-in: holds its data, draws nothing).</summary>
    public class RadLinearSparkline : Control
    {
        public IEnumerable ItemsSource { get; set; }
        public string XValuePath { get; set; }
        public string YValuePath { get; set; }
    }

    /// <summary>A chart legend showing <see cref="Items"/> (renderer stand-in: draws nothing).</summary>
    public class RadLegend : Control
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items", typeof(LegendItemCollection), typeof(RadLegend), new PropertyMetadata(null));

        public LegendItemCollection Items
        {
            get { return (LegendItemCollection)this.GetValue(ItemsProperty); }
            set { this.SetValue(ItemsProperty, value); }
        }
    }

    /// <summary>Application theme holder; the theme itself changes nothing.</summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    /// <summary>Base of the themes.</summary>
    public class Theme { }

    /// <summary>The Material theme.</summary>
    public class MaterialTheme : Theme { }

    /// <summary>Colours of the Material theme; they are held, not applied.</summary>
    public class MaterialPalette
    {
        public static MaterialPalette Palette { get; } = new MaterialPalette();

        public Color PrimaryColor { get; set; }
        public Color PrimaryNormalColor { get; set; }
        public Color PrimaryHoverColor { get; set; }
        public Color PrimaryPressedColor { get; set; }
        public Color PrimaryFocusColor { get; set; }
        public Color AccentNormalColor { get; set; }
        public Color AccentHoverColor { get; set; }
        public Color AccentPressedColor { get; set; }
    }

    /// <summary>A half-circle gauge holding one scale (renderer stand-in).</summary>
    public class RadSemicircleNorthGauge : ContentControl { }
}

namespace Telerik.Windows.Controls.Navigation
{
    internal static class NamespacePlaceholder { }
}

namespace Telerik.Windows.Controls.GridView
{
    internal static class NamespacePlaceholder { }
}

namespace Telerik.Windows.Documents.Fixed.Model.Graphics
{
    internal static class NamespacePlaceholder { }
}
