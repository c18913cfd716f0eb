/*
 * Exposes the editor page to the start ribbon, along with three group names that each carry a GUID
 * created for this instance, so no two instances produce the same names.
 */
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf;
using PdfTabPlug.Enums;
using LantanexUI;
using System;
using System.Windows;

namespace PdfTabPlug.Controls
{
    public class StartRibbonControlVm : UIVm
    {

        /// <summary>
        /// 基础页面
        /// </summary>
        public PdfEditorPageVm PageVm { get; }

        public StartRibbonControlVm(PdfEditorPageVm pageVm)
        {
            PageVm = pageVm;

            //生成一个唯一的组名
            var guid = Guid.NewGuid().ToString();

            // All three names share one GUID, so only the prefix, such as EditModeGroup or
            // PageSizeGroup, tells them apart.
            EditModeGroup = $"EditModeGroup-{guid}";
            PageSizeGroup = $"PageSizeGroup-{guid}";
            PageViewGroup = $"PageViewGroup-{guid}";
        }

        /// <summary>
        /// 编辑模式组名
        /// </summary>
        public string EditModeGroup { get; }

        /// <summary>
        /// 页面尺寸组名
        /// </summary>
        public string PageSizeGroup { get; }

        /// <summary>
        /// 页面视图模式组名
        /// </summary>
        public string PageViewGroup { get; }
    }
}
