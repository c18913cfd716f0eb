/*
 * A HandyControl ColorPicker that, once its template is applied, collapses the template part named
 * PART_ButtonDropper. If the template has no such toggle button, nothing changes.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using HandyControl.Controls;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// 隐藏取色器按钮的颜色选择器
    /// </summary>
    public class HcColorPickerEx : ColorPicker
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_ButtonDropper") is ToggleButton dropperButton)
            {
                dropperButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
