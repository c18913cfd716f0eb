/*
 * Edits a drawing tool's stroke color, fill color and line width through dependency properties
 * that bind two-way by default, mirrored into two color pickers. A brush that arrives from a
 * binding is pushed into the matching picker. Confirming a picker writes its brush back to the
 * property and unchecks the toggle button paired with it, while cancelling only unchecks that
 * button. ShowFillColorProp, true by default, is exposed for binding alongside them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HandyControl.Data;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// DrawModePropertiesControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawModePropertiesControl : UserControl
    {
        /// <summary>
        /// Registered two-way by default, so bindings on these properties push picker choices back
        /// to the source without setting Mode. The brush properties start null.
        /// </summary>
        public static readonly DependencyProperty PropColorProperty =
            DependencyProperty.Register(nameof(PropColor), typeof(SolidColorBrush),typeof(DrawModePropertiesControl), new FrameworkPropertyMetadata(null, OnPropColorChangedCallback) { BindsTwoWayByDefault = true });
        public static readonly DependencyProperty PropFillColorProperty =
            DependencyProperty.Register(nameof(PropFillColor), typeof(SolidColorBrush), typeof(DrawModePropertiesControl), new FrameworkPropertyMetadata(null, OnPropFillColorChangedCallback) { BindsTwoWayByDefault = true });
        /// <summary>
        /// Line width has no change callback: it starts at 1, and nothing in this code-behind
        /// reacts to it.
        /// </summary>
        public static readonly DependencyProperty PropLineWidthProperty =
            DependencyProperty.Register(nameof(PropLineWidth), typeof(int), typeof(DrawModePropertiesControl), new FrameworkPropertyMetadata(1) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty ShowFillColorPropProperty =
            DependencyProperty.Register(nameof(ShowFillColorProp), typeof(bool), typeof(DrawModePropertiesControl), new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });

        public DrawModePropertiesControl()
        {
            InitializeComponent();
        }

        public SolidColorBrush PropColor { get => (SolidColorBrush)GetValue(PropColorProperty); set => SetValue(PropColorProperty, value); }
        private static void OnPropColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Change callbacks run only on an actual change and not for the default value, so
            // until a brush is set the picker keeps its own initial selection.
            var control = (DrawModePropertiesControl)d;
            control.colorPicker.SelectedBrush = control.PropColor;
        }
        
        public SolidColorBrush PropFillColor { get => (SolidColorBrush)GetValue(PropFillColorProperty); set => SetValue(PropFillColorProperty, value); }
        private static void OnPropFillColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DrawModePropertiesControl)d;
            control.fillColorPicker.SelectedBrush = control.PropFillColor;
        }
        public int PropLineWidth { get => (int)GetValue(PropLineWidthProperty); set => SetValue(PropLineWidthProperty, value); }


        private void colorPicker_Confirmed(object sender, FunctionEventArgs<Color> e)
        {
            // Writing PropColor sends the brush to the binding source and fires the change
            // callback, which assigns that same brush back to the picker.
            PropColor = colorPicker.SelectedBrush;
            colorBtn.IsChecked = false;
        }

        private void colorPicker_Canceled(object sender, EventArgs e)
        {
            // Cancel leaves PropColor untouched and only releases the toggle.
            colorBtn.IsChecked = false;
        }

        private void fillColorPicker_Confirmed(object sender, FunctionEventArgs<Color> e)
        {
            PropFillColor = fillColorPicker.SelectedBrush;
            fillColorBtn.IsChecked = false;
        }

        private void fillColorPicker_Canceled(object sender, EventArgs e)
        {
            fillColorBtn.IsChecked = false;
        }

        public bool ShowFillColorProp
        {
            get => (bool)GetValue(ShowFillColorPropProperty);
            set => SetValue(ShowFillColorPropProperty, value);
        }
    }
}
