/*
 * Covers every visible page after the first two with a nearly opaque white rectangle, but only
 * when the account is not VIP and the config value "IsOpenCajTime" equals "1". Initialize reads
 * that value once and attaches one custom draw layer to the editor, hooking its Rendering event.
 * RenderPage invalidates the layer so the Rendering handler repaints the mask after page
 * rendering. Reset detaches the layer and clears the editor reference. The config value is cached
 * at Initialize, while VIP status is checked again on every draw.
 */
using TorlaVex.AccountPay;
using TorlaVex.Config.ConfigRelated;
using System.Windows;
using System.Windows.Media;
using static PelroDor.Pdf.Wpf.Controls.PdfAnnotator;

namespace PdfTabPlug.PdfEditPlugs
{
    using PelroDor.Pdf.Wpf.Controls;
    using PelroDor.Pdf.Wpf.Plugins;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using Point = System.Windows.Point;
    class GroundGlassPlugin : PdfEditorPlugin
    {
        /// <summary>
        /// Cached once in Initialize; the mask is drawn only while this equals "1".
        /// </summary>
        string IsOpenCajTime;
        /// <summary>
        /// One layer instance is reused across Initialize and Reset cycles, and the Contains checks
        /// keep it from being added or subscribed twice.
        /// </summary>
        private readonly CustomDrawLayer _maskLayer = new CustomDrawLayer
        {
            Name = "AnnotationTipLayer"
        };
        PdfEditor _pdfEditor;
        /// <summary>
        /// White at 0.95 opacity, so the page underneath shows through only faintly.
        /// </summary>
        SolidColorBrush brush=new SolidColorBrush(Colors.White) {Opacity= 0.95 };

        public override void Initialize(PdfEditorPluginInitializeContext initializeContext)
        {
            IsOpenCajTime = ConfigManager.GetDataHelper().GetOrDefault<string>("IsOpenCajTime");
            _pdfEditor = initializeContext.PdfEditor as PdfEditor;
            // If the editor is not a PdfEditor, _pdfEditor stays null, so no layer is added and
            // the Rendering handler is never hooked.
            if (_pdfEditor!=null&&!_pdfEditor.Children.Contains(_maskLayer))
            {
                _pdfEditor.Children.Add(_maskLayer);
                _maskLayer.Rendering += _maskLayer_Rendering;
            }
        }
        public override void Reset()
        {
            if (_pdfEditor != null&&_pdfEditor.Children.Contains(_maskLayer))
            {
                _pdfEditor.Children.Remove(_maskLayer);
                _maskLayer.Rendering -= _maskLayer_Rendering;
            }
            _pdfEditor = null;
        }
        public override void RenderPage(RenderPageContext renderContext)
        {
            base.RenderPage(renderContext);
            // Page rendering alone does not redraw this layer; invalidating it makes the Rendering
            // handler run again with the current page rectangles.
            _maskLayer.InvalidateVisual();
        }


        private void _maskLayer_Rendering(object sender, DrawingContext e)
        {
            // A missing key gives a value other than "1", so the mask is off by default.
            if (AccountHelper.Instance.IsVip||IsOpenCajTime!="1")
            {
                return;
            }
            foreach (var pageIndex in _pdfEditor.VisiblePageIndexList)
            {
                // Page indexes 0 and 1 stay readable; for visible indexes 1, 2 and 3, only pages 2
                // and 3 are covered.
                if (pageIndex!=0&&pageIndex!=1)
                {
                    var visiblePage = _pdfEditor .Document.Pages[pageIndex];
                    Rect pageRect = _pdfEditor.CalcActualRect(pageIndex);
                    e.DrawRectangle(brush, null, pageRect);
                }
            }
        }

    }
}
