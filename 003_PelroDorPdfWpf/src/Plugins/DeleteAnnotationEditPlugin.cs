/*
 * Lets the user pick a sticky-note text annotation with the mouse, outline it on an overlay layer,
 * and delete it as an undoable transaction from the Delete key or a right-click menu. Initialize
 * attaches the overlay and builds the menu. Mouse-up hit-tests the page and stores the chosen page
 * and annotation indices, which the overlay's render callback and the delete path both read back
 * through GetSelectedPdfAnnotation. Deleting pushes a DelTextAnnotationTransaction onto the editor
 * and clears the selection, and Reset detaches the overlay and clears the selection as well.
 */
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelroDor.Pdf.Wpf.Plugins
{
    public class DeleteAnnotationEditPlugin : PdfEditorPlugin
    {
        private PelroDor.Pdf.Wpf.Controls.IPdfEditor _pdfEditor;
        private IPdfEditorPluginContext _pluginContext;
        /// <summary>
        /// Overlay drawn above the pages; its Rendering handler, hooked up in the constructor,
        /// paints the selection outline.
        /// </summary>
        private readonly CustomDrawLayer _annotationSelectedLayer  = new CustomDrawLayer() { Name = "AnnotationSelectedLayer" };
        private ContextMenu _menu = new ContextMenu();


        /// <summary>
        /// Index of the selected annotation in its page's Annots list, paired with _pageIndex; -1
        /// in both means nothing is selected.
        /// </summary>
        private int _annotIndex = -1;
        private int _pageIndex = -1;
        public DeleteAnnotationEditPlugin()
        {
            _annotationSelectedLayer.Rendering += AnnotationSelectedLayer_Rendering;
        }

        /// <summary>
        /// Returns null when nothing is selected or when the stored indices no longer resolve,
        /// since any exception from the lookup, such as an index past the end after the list
        /// shrank, is swallowed.
        /// </summary>
        public PdfAnnotation GetSelectedPdfAnnotation()
        {
            if(_annotIndex == -1)
            {
                return null;
            }
            try
            {
                return _pdfEditor.Document.Pages[_pageIndex].Annots[_annotIndex];
            }
            catch
            {
                return null;
            }
        }

        private void AnnotationSelectedLayer_Rendering(object sender, DrawingContext drawingContext)
        {
            try
            {
                // Only text annotations get an outline; other types, or no selection, draw
                // nothing.
                if (GetSelectedPdfAnnotation() is PdfTextAnnotation textAnnot)
                {
                    var annotRect = _pdfEditor.GetMarkupAnnotVisibleRect(textAnnot);
                    var rect = _pdfEditor.PageToClientRect( textAnnot.Page.PageIndex, annotRect.Value);
                    // The outline is padded by 2 on the left and top, 4 on the right and 2 on the
                    // bottom: a client rect at (10, 20) sized 30×40 becomes (8, 18) sized 36×44.
                    drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 1) { DashStyle = DashStyles.DashDot }, new Rect(rect.X-2, rect.Y-2, rect.Width+6, rect.Height+4));
                }
            }
            catch (System.Exception ex)
            {
                // A null visible rect makes .Value throw; failures are only traced, so rendering
                // carries on without an outline.
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        public override void Initialize(PdfEditorPluginInitializeContext initializeContext)
        {
            _pdfEditor = initializeContext.PdfEditor;
            _pluginContext = initializeContext.PluginContext;
            if(_pdfEditor!= null)
            {
                // The check stops a repeated Initialize from adding the overlay twice.
                if (!_pdfEditor.Children.Contains(_annotationSelectedLayer))
                {
                    _pdfEditor.Children.Add(_annotationSelectedLayer);
                }

                // The menu holds a single Delete item, labelled from the localized string lookup
                // with a plain fallback when that returns null; clearing Items first keeps
                // re-initialization from stacking items.
                MenuItem item = new MenuItem() 
                { 
                    Header = LantanexUI.CUI.GetLang("L_Label_Delete") ?? "Delete",
                    Style=null
                };
                item.Click += DelMenuItem_Click;
                _menu.Style=null;
                _menu.IsOpen = false;
                _menu.Items.Clear();
                _menu.Items.Add(item);

            }
        }

        private void DelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteTextAnnot();
        }

        public override void Reset()
        {
            if(_pdfEditor != null)
            {
                if (_pdfEditor.Children.Contains(_annotationSelectedLayer))
                {
                    _pdfEditor.Children.Remove(_annotationSelectedLayer);
                }
                // Clearing both indices leaves nothing selected after a reset.
                _annotIndex = -1;
                _pageIndex = -1;
            }
        }
        public override void OnMouseUp(MouseButtonEventArgs args)
        {
            // Ignores clicks another handler already consumed, and does nothing when no document
            // is open.
            if (args.Handled || _pdfEditor?.Document is null)
            {
                return;
            }
            var clientPt = args.GetPosition(_pdfEditor);
            int? pageIndex = _pdfEditor.GetPageIndexByPoint(clientPt);

            int annotIndex = -1;
            if (pageIndex is not null)
            {
                var page = _pdfEditor.Document.Pages[pageIndex.Value];
                if(page.Annots?.Count > 0)
                {
                    var annots = page.Annots;
                    // Annotation rectangles are in page space, so the click point is converted
                    // before hit-testing.
                    var pagePt = _pdfEditor.ClientToPage(pageIndex.Value, clientPt);

                    // The first text annotation in list order whose rectangle holds the point
                    // wins; hits on other annotation types are passed over, so a click there
                    // clears the selection.
                    for (int i = 0; i < annots.Count; i++)
                    {
                        if(Helpers.Contains(annots[i].Rectangle, pagePt))
                        {
                            if(annots[i] is PdfTextAnnotation )
                            {
                                annotIndex = i;
                                break;
                            }
                        }
                    }
                }
            }

            // The outline is redrawn only when the selected index changes; a click that hits
            // nothing sets both indices to -1.
            if(_annotIndex != annotIndex)
            {
                _annotIndex = annotIndex;
                _pageIndex = pageIndex ?? -1;
                _annotationSelectedLayer.InvalidateVisual();
            }

            // The context menu opens only for a right-click that landed on a text annotation.
            if(annotIndex!=-1 && args.ChangedButton == MouseButton.Right)
            {
                _menu.IsOpen = true;
            }

            base.OnMouseUp(args);
        }

        public override void OnPagesRendered(PagesRenderedContext context)
        {
            base.OnPagesRendered(context);
            // Page positions in the client area can change when pages render, so the outline is
            // redrawn to follow them.
            _annotationSelectedLayer.InvalidateVisual();
        }

        public override void OnPreviewKeyDown(KeyEventArgs args)
        {
            if (_pdfEditor?.Document is null)
            {
                return;
            }
            base.OnPreviewKeyDown(args);
            // Delete acts on the current selection and does nothing when no text annotation is
            // selected.
            if (args.Key == Key.Delete)
            {
                DeleteTextAnnot();
            }
        }

        private void DeleteTextAnnot()
        {
            if (GetSelectedPdfAnnotation()is PdfTextAnnotation textAnnot)
            {
                // Removal goes through the editor's transaction stack so it can be undone; the
                // selection is cleared afterwards because the stored indices no longer point at
                // that note.
                var deleteAnnotTrans = new DelTextAnnotationTransaction(_pageIndex, _annotIndex);
                _pdfEditor.PushTransaction(deleteAnnotTrans);
                _pageIndex = -1;
                _annotIndex = -1;
            }
        }
    }
}
