/*
 * Toolbar control whose buttons raise PdfTextEditButtonClick with the command string set on each
 * button through the attached Command property. Highlight and underline commands also pass the
 * current swatch brush as an argument. Non-VIP accounts get a pay pop-up instead of the event. One
 * colour picker box is shared by the highlight and underline swatch buttons. Opening it stores the
 * requesting button's name in the picker's Tag, and Confirmed reads that Tag to decide which brush
 * to replace.
 */
using TorlaVex.AccountPay;
using TorlaVex.Tool.Enums;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace PdfTabPlug.PdfEditPlugs
{
    /// <summary>
    /// PdfTextEditButton.xaml 的交互逻辑
    /// </summary>
    public partial class PdfTextEditButton : UserControl
    {
        public PdfTextEditButton()
        {
            InitializeComponent();
            // Starts hidden; only a swatch button opens it.
            colorPickerBox.Visibility= Visibility.Collapsed;
            this.IsVisibleChanged += PdfTextEditButton_IsVisibleChanged;
        }

        private void PdfTextEditButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tests this control's own Visibility property rather than the new IsVisible value, so
            // the picker is collapsed only when this control itself is not set to Visible.
            if (this.Visibility!=Visibility.Visible)
            {
                colorPickerBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Attached string property, empty by default, set on each button in markup to name the
        /// command that Button_Click raises.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(string), typeof(PdfTextEditButton), new PropertyMetadata(""));

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The VIP check comes before the command is read, so a non-VIP click never raises the
            // event, whatever the command.
            if (AccountHelper.Instance.IsVip)
            {
                colorPickerBox.Visibility = Visibility.Collapsed;
                if (sender is Button btn)
                {
                    var command = GetCommand(btn);
                    // A button with no Command set yields "" and does nothing.
                    if (string.IsNullOrWhiteSpace(command))
                    {
                        return;
                    }
                    List<object> objects = new List<object>();
                    // Only these two commands carry an argument; e.g. "HighLightText" raises Args
                    // = [highLightBrush.BorderBrush], while any other command raises an empty
                    // array.
                    switch (command)
                    {
                        case "HighLightText":
                            {
                                objects.Add(highLightBrush.BorderBrush);
                            }; break;
                        case "UnderlineText":
                            {
                                objects.Add(underlineBrush.BorderBrush);
                            }; break;
                    }
                    OnPdfTextEditButtonClick(command, objects.ToArray());
                }
            }
            else
            {
                // Every non-VIP click ends here with the copy-limit pop-up.
                PayHelper.Instance.ShowPopUpView("复制", LimitedRensonEnum.LimitCopy, "Main");
            }
        }
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public event EventHandler<PdfTextEditButtonClickEventArgs> PdfTextEditButtonClick;
        /// <summary>
        /// Subscribers run synchronously on the caller's thread; with none attached nothing
        /// happens.
        /// </summary>
        private void OnPdfTextEditButtonClick(string command, object[] args)
        {
            PdfTextEditButtonClick?.Invoke(this, new PdfTextEditButtonClickEventArgs(command, args));
        }



        private void OpenColorPopup_Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement btn)
            {
                // The cases must match the XAML element names exactly; an unknown name still opens
                // the picker with its previous selection.
                switch (btn.Name)
                {
                    case "hightLight_ColorPickerBtn":
                        {
                            // The "as" cast yields null when the border brush is not a
                            // SolidColorBrush.
                            colorPicker.SelectedBrush = highLightBrush.BorderBrush as SolidColorBrush;
                        }; break;
                    case "underline_ColorPickerBtn":
                        {
                            colorPicker.SelectedBrush = underlineBrush.BorderBrush as SolidColorBrush;
                        }; break;
                }
                // Remembers which swatch opened the picker, for colorPicker_Confirmed.
                colorPicker.Tag = btn.Name;
                colorPickerBox.Visibility = Visibility.Visible;
            }
        }
        //选择颜色
        private void colorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<Color> e)
        {
            // A null Tag or an unknown name changes no brush but still closes the picker.
            switch (colorPicker.Tag?.ToString())
            {
                case "hightLight_ColorPickerBtn":
                    {
                        // A new brush object is assigned, so Args passed in earlier events keep
                        // referring to the old brush and its colour.
                        highLightBrush.BorderBrush = new SolidColorBrush(e.Info);
                    }; break;
                case "underline_ColorPickerBtn":
                    {
                        underlineBrush.BorderBrush = new SolidColorBrush(e.Info);
                    }; break;
            }
            colorPickerBox.Visibility = Visibility.Collapsed;
        }

        private void colorPicker_Canceled(object sender, EventArgs e)
        {
            colorPickerBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns "" for an element whose Command was never set, because of the property's
        /// default.
        /// </summary>
        public static string GetCommand(DependencyObject obj)
        {
            return (string)obj.GetValue(CommandProperty);
        }
        public static void SetCommand(DependencyObject obj, string value)
        {
            obj.SetValue(CommandProperty, value);
        }
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }

    /// <summary>
    /// 携带按钮类型和编辑文本的事件
    /// </summary>
    public class PdfTextEditButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Method
        /// </summary>
        public string Command { get; }

        /// <summary>
        /// Never null: a null argument is stored as an empty array.
        /// </summary>
        public object[] Args { get; }

        public PdfTextEditButtonClickEventArgs(string command,object[] args)
        {
            // A null command throws ArgumentNullException.
            this.Command = command ?? throw new ArgumentNullException();
            this.Args = args??new object[0];
        }
    }
}
