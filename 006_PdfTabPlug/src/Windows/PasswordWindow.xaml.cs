/*
 * Modal password prompt that passes the typed password to the caller's ProcessPasswordHandler. It
 * closes with DialogResult true only when that handler returns true. The OK button and the Enter
 * key both go through CheckPassword, which runs the handler on a thread-pool task and treats any
 * exception as a wrong password. On failure a localized error is shown and the window stays open
 * for another try.
 */
using LantanexUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System;

namespace PdfTabPlug.Windows
{
    /// <summary>
    /// PasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordWindow : Window
    {
        /// <summary>
        /// 进行密码处理的委托
        /// </summary>
        public Func<string, bool> ProcessPasswordHandler { get; set; }
        public PasswordWindow()
        {
            InitializeComponent();
        }

        async Task<bool> InvokeProcessPasswordHandler()
        {
            // The password is read on the UI thread before Task.Run, because the PasswordBox
            // belongs to that thread.
            string pwd = passwordBox.Password;
            return await Task.Run(() =>
            {
                try
                {
                    return ProcessPasswordHandler(pwd);
                }
                catch (Exception ex)
                {
                    return false;
                }
            });
        }
        void SetErrorMessage(string message)
        {
            // Goes through the application dispatcher so it works whichever thread calls it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                errorMsgBox.Text = message;
            });
        }

        async Task CheckPassword()
        {
            // Without a handler the window closes with DialogResult unset, so ShowDialog returns
            // false.
            if (ProcessPasswordHandler == null)
            {
                Close();
                return;
            }
            if (await InvokeProcessPasswordHandler())
            {
                this.DialogResult = true;
                Close();
            }
            else
            {
                SetErrorMessage(CUI.GetLang("L_PdfTab_Pwd_Error"));
            }
        }

        private async void okBtn_Click(object sender, RoutedEventArgs e)
        {
            await CheckPassword();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void passwordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter submits; other keys reach the box unchanged.
            if (e.Key == Key.Enter)
            {
                await CheckPassword();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            passwordBox.Focus();
        }
    }
}
