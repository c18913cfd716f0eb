// Stand-in for HandyControl: Controls.ColorPicker, a plain colour picker (swatches, #RRGGBB text, OK and Cancel).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using HandyControl.Data;
using HandyControl.Tools.Extension;

namespace HandyControl.Controls
{
    /// <summary>
    /// Picks a colour from a row of swatches or a typed #RRGGBB / #AARRGGBB value. Confirm raises
    /// Confirmed with the picked colour, Cancel raises Canceled. The template part
    /// PART_ButtonDropper is a ToggleButton placeholder for a screen dropper, which this
    /// stand-in does not have.
    /// </summary>
    [TemplatePart(Name = ElementButtonDropper, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ElementPanelColor, Type = typeof(Panel))]
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementButtonConfirm, Type = typeof(Button))]
    [TemplatePart(Name = ElementButtonCancel, Type = typeof(Button))]
    public class ColorPicker : Control
    {
        private const string ElementButtonDropper = "PART_ButtonDropper";
        private const string ElementPanelColor = "PART_PanelColor";
        private const string ElementTextBox = "PART_TextBox";
        private const string ElementButtonConfirm = "PART_ButtonConfirm";
        private const string ElementButtonCancel = "PART_ButtonCancel";

        private static readonly string[] SwatchColors =
        {
            "#FFFFFFFF", "#FFC0C0C0", "#FF808080", "#FF000000", "#FFFF0000", "#FFFF8000",
            "#FFFFFF00", "#FF00FF00", "#FF00B050", "#FF00FFFF", "#FF0070C0", "#FF0000FF",
            "#FF7030A0", "#FFFF00FF",
        };

        private Panel _panelColor;
        private TextBox _textBox;
        private Button _buttonConfirm;
        private Button _buttonCancel;

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            nameof(SelectedBrush), typeof(SolidColorBrush), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedBrushChanged));

        public SolidColorBrush SelectedBrush
        {
            get => (SolidColorBrush)GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        public static readonly RoutedEvent ConfirmedEvent = EventManager.RegisterRoutedEvent(
            nameof(Confirmed), RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<Color>>), typeof(ColorPicker));

        public event EventHandler<FunctionEventArgs<Color>> Confirmed
        {
            add => AddHandler(ConfirmedEvent, value);
            remove => RemoveHandler(ConfirmedEvent, value);
        }

        public static readonly RoutedEvent CanceledEvent = EventManager.RegisterRoutedEvent(
            nameof(Canceled), RoutingStrategy.Bubble, typeof(EventHandler), typeof(ColorPicker));

        public event EventHandler Canceled
        {
            add => AddHandler(CanceledEvent, value);
            remove => RemoveHandler(CanceledEvent, value);
        }

        private static void OnSelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).UpdateText();
        }

        public override void OnApplyTemplate()
        {
            if (_buttonConfirm != null) _buttonConfirm.Click -= ButtonConfirm_Click;
            if (_buttonCancel != null) _buttonCancel.Click -= ButtonCancel_Click;
            if (_textBox != null) _textBox.LostFocus -= TextBox_LostFocus;

            base.OnApplyTemplate();

            _panelColor = GetTemplateChild(ElementPanelColor) as Panel;
            _textBox = GetTemplateChild(ElementTextBox) as TextBox;
            _buttonConfirm = GetTemplateChild(ElementButtonConfirm) as Button;
            _buttonCancel = GetTemplateChild(ElementButtonCancel) as Button;

            if (_panelColor != null)
            {
                _panelColor.Children.Clear();
                foreach (var text in SwatchColors)
                {
                    var color = (Color)ColorConverter.ConvertFromString(text);
                    var swatch = new Button
                    {
                        Width = 18,
                        Height = 18,
                        Margin = new Thickness(2),
                        Background = new SolidColorBrush(color),
                        ToolTip = text,
                    };
                    swatch.Click += (s, e) => SelectedBrush = new SolidColorBrush(color);
                    _panelColor.Children.Add(swatch);
                }
            }
            if (_textBox != null) _textBox.LostFocus += TextBox_LostFocus;
            if (_buttonConfirm != null) _buttonConfirm.Click += ButtonConfirm_Click;
            if (_buttonCancel != null) _buttonCancel.Click += ButtonCancel_Click;
            UpdateText();
        }

        private void UpdateText()
        {
            if (_textBox != null)
                _textBox.Text = SelectedBrush?.Color.ToString() ?? string.Empty;
        }

        /// <summary>
        /// A typed colour replaces the selection; text that is no colour is put back.
        /// </summary>
        private bool ApplyText()
        {
            if (_textBox == null)
                return true;
            if (!_textBox.Text.TryParseColor(out var color))
            {
                UpdateText();
                return false;
            }
            if (SelectedBrush == null || SelectedBrush.Color != color)
                SelectedBrush = new SolidColorBrush(color);
            return true;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ApplyText();
        }

        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (!ApplyText())
                return;
            var color = SelectedBrush?.Color ?? Colors.Transparent;
            RaiseEvent(new FunctionEventArgs<Color>(ConfirmedEvent, this) { Info = color });
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CanceledEvent, this));
        }
    }
}
