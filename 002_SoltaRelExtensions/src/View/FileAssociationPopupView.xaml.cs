/*
 * Shows a popup offering to make the app the handler for CAJ, PDF and OFD files and the default
 * CAJ reader. Outside the 市场渠道专业版 package channel, loading starts a one-second timer that counts
 * Second up and shows the remaining count in Countdown.Tag. When the count runs out, the timer
 * turns on the same four SettingConfig flags that the confirm button sets and closes the window.
 * Unloading stops and unhooks the timer, the cancel buttons only close, and the checkbox stores
 * the no-remind choice.
 */
using System;
using System.Windows;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// FileAssociationPopupView.xaml 的交互逻辑
    /// </summary>
    public partial class FileAssociationPopupView : Window
    {
        /// <summary>
        /// Created with the window but started only on Loaded; its Tick handler is attached once in
        /// the constructor and detached on Unloaded.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Number of ticks counted so far; the countdown shown is 10 minus this value.
        /// </summary>
        private int Second = 0;
        public FileAssociationPopupView()
        {
            InitializeComponent();
            Loaded += FileAssociationPopupView_Loaded;
            Unloaded += FileAssociationPopupView_Unloaded;

            //实例化计时器
            // 创建计时器
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Tick 1 moves Second from 0 to 1 and shows 9, and tick 10 shows 0; tick 11 finds Second
        /// at 10, turns on the flags and closes, so the settings apply about eleven seconds after
        /// loading.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            //如果计时时间等于10秒，设置文件关联并关闭视图
            if (this.Second == 10)
            {
                TorlaVex.Config.SettingConfig.SetCajReaderAsDefault = true;
                TorlaVex.Config.SettingConfig.SetCajAssociation = true;
                TorlaVex.Config.SettingConfig.SetPdfAssociation = true;
                TorlaVex.Config.SettingConfig.SetOfdAssociation = true;
                // 倒计时结束后关闭视图
                this.Close();
            }
            Second++;
            //更新按钮倒计时
            Countdown.Tag = 10 - Second;
        }

        private void FileAssociationPopupView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping here keeps the countdown from applying the association after the window has
            // gone; in the professional channel the timer was never started.
            timer.Stop();
            timer.Tick -= Timer_Tick;
            timer = null;
        }

        private void FileAssociationPopupView_Loaded(object sender, RoutedEventArgs e)
        {
            if (TorlaVex.Config.AccountConfig.PackageChannel != TorlaVex.Models.App.PublishPlatform.市场渠道专业版)
            {
                //设置倒计时为10
                Countdown.Tag = 10;
                // 启动计时器
                timer.Start();
            }
            else
            {
                //影藏倒计时按钮
                Countdown.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            TorlaVex.Config.SettingConfig.SetCajReaderAsDefault = true;
            TorlaVex.Config.SettingConfig.SetCajAssociation = true;
            TorlaVex.Config.SettingConfig.SetPdfAssociation = true;
            TorlaVex.Config.SettingConfig.SetOfdAssociation = true;

            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The no-remind flag is saved on every click, not when the window closes.
            TorlaVex.Config.SettingConfig.FileAssociationPopupNoRemind = checkbox.IsChecked.Value;
        }

        private void CencelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
