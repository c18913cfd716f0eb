/*
 * Adds an overlay named AnnotationTipLayer to the editor on Initialize and removes it on Reset, so
 * the layer exists only while the plugin is attached. Nothing in this class draws on the layer or
 * keeps other state. The contains-checks keep repeated calls from adding or removing the layer
 * twice.
 */
using PelroDor.Pdf.Wpf.Controls;
using System;

namespace PelroDor.Pdf.Wpf.Plugins
{
    public  class GroundGlassPlugin: PdfEditorPlugin
    {
        private PelroDor.Pdf.Wpf.Controls.IPdfEditor _pdfEditor;
        private IPdfEditorPluginContext _pluginContext;
        public override void Initialize(PdfEditorPluginInitializeContext initializeContext)
        {
            _pdfEditor = initializeContext.PdfEditor;
            _pluginContext = initializeContext.PluginContext;
            if (_pdfEditor != null)
            {
                if (!  _pdfEditor.Children.Contains(_annotationTipLayer))
                {
                    _pdfEditor.Children.Add(_annotationTipLayer);
                }
            }
        }

        public override void Reset()
        {
            if (_pdfEditor != null)
            {
                if (_pdfEditor.Children.Contains(_annotationTipLayer))
                {
                    _pdfEditor.Children.Remove(_annotationTipLayer);
                }
            }
        }

        readonly CustomDrawLayer _annotationTipLayer = new CustomDrawLayer { Name = "AnnotationTipLayer" };
    }
}
