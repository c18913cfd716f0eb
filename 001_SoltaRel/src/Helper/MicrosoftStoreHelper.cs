/*
 * Shows a popup only on the Microsoft Store platform, at most once per calendar day and at most
 * MaxPopupCount times in total. The count and the last shown date are kept in the application
 * settings and saved after each showing, so the limits hold across restarts.
 */
using System;
using System.Windows;
using SoltaRel.Properties;
using TorlaVex.AppBase;
using TorlaVex.Models.App;

namespace SoltaRel.Helper
{
    /// <summary>
    /// Microsoft Store 弹窗助手类
    /// </summary>
    public class MicrosoftStoreHelper
    {
        /// <summary>
        /// 最大弹窗次数
        /// </summary>
        private const int MaxPopupCount = 3;

        /// <summary>
        /// 检查并显示 Microsoft Store 弹窗
        /// </summary>
        public static void ShowStorePopup()
        {
            // 检查平台是否为 Microsoft Store
            var platform = AppManager.Current.AppInfo.Platform;
            if (platform != PublishPlatform.MSStore)
            {
                return; // 不是 Microsoft Store 平台，不显示弹窗
            }

            // 获取当前设置
            var settings = SoltaRel.Properties.Settings.Default;
            var popupCount = settings.PopupCount;
            // Kept as yyyy-MM-dd text; empty means the popup has never been shown.
            var lastPopupDate = settings.LastPopupDate;
            var today = DateTime.Today;

            // 检查是否超过最大弹窗次数
            if (popupCount >= MaxPopupCount)
            {
                return; // 已达到最大弹窗次数，不再显示
            }

            // 检查今日是否已弹窗
            if (!string.IsNullOrEmpty(lastPopupDate))
            {
                // An unparsable date is ignored, so the popup can show again that day.
                if (DateTime.TryParse(lastPopupDate, out DateTime lastPopupDateTime))
                {
                    if (lastPopupDateTime.Date == today)
                    {
                        return; // 今日已弹窗，不再显示
                    }
                }
            }


            ShowTestWindow();

            // 更新弹窗计数和日期
            settings.PopupCount = popupCount + 1;
            settings.LastPopupDate = today.ToString("yyyy-MM-dd");
            settings.Save();
        }


        /// <summary>
        /// 显示弹窗窗口
        /// </summary>
        private static void ShowTestWindow()
        {

        }
    }
}
