// Stand-in for the PelroDor.Pdf.Wpf viewer: blank pages stacked top to bottom, no content rendering;
// keeps the undo record and hands input to plugins (first) and the current edit tool.
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Plugins;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PelroDor.Pdf.Wpf.Controls
{
    public class PdfEditor : Control, IPdfEditor, ITransactionExecuteContext
    {
        /// <summary>
        /// Space between pages and around them, in pixels.
        /// </summary>
        private const double PageGap = 10d;

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom), typeof(float), typeof(PdfEditor),
            new PropertyMetadata(1f, (d, e) => ((PdfEditor)d).UpdateDocLayout()));

        public static readonly DependencyProperty EditToolProperty = DependencyProperty.Register(
            nameof(EditTool), typeof(EditTool), typeof(PdfEditor),
            new PropertyMetadata(null, (d, e) => ((PdfEditor)d).OnEditToolChanged((EditTool)e.OldValue, (EditTool)e.NewValue)));

        private readonly Canvas _canvas = new Canvas();
        private readonly Stack<ITransaction> _undoRecord = new Stack<ITransaction>();
        private readonly Stack<ITransaction> _redoRecord = new Stack<ITransaction>();
        private readonly List<PdfEditorPlugin> _initializedPlugins = new List<PdfEditorPlugin>();
        private readonly PluginContext _pluginContext;
        private PdfDocument _document;
        private Cursor _defaultCursor;
        private double _horizontalOffset;
        private double _verticalOffset;
        private bool _pagesRenderedPending;

        public PdfEditor()
        {
            _pluginContext = new PluginContext(this);
            Focusable = true;
            ClipToBounds = true;
            AddVisualChild(_canvas);
            Plugins.CollectionChanged += (s, e) => SyncPlugins();
        }

        #region Events

        public event EventHandler DocumentLoaded;

        public event EventHandler CurrentPageChanged;

        public event EventHandler CanUndoChanged;

        public event EventHandler CanRedoChanged;

        public event EventHandler<TransactionUndoneEventArgs> Undone;

        public event EventHandler<TransactionDoneEventArgs> Redone;

        #endregion

        #region Properties

        /// <summary>
        /// A dependency property, so a page can bind it; the field keeps the value for reads off the UI thread.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            nameof(Document), typeof(PdfDocument), typeof(PdfEditor),
            new PropertyMetadata(null, (d, e) => ((PdfEditor)d).OnDocumentChanged((PdfDocument)e.NewValue)));

        /// <summary>
        /// Setting a document clears the undo record and raises DocumentLoaded.
        /// </summary>
        public PdfDocument Document
        {
            get => _document;
            set => SetValue(DocumentProperty, value);
        }

        private void OnDocumentChanged(PdfDocument value)
        {
            if (_document != null)
            {
                _document.Pages.CurrentPageChanged -= Pages_CurrentPageChanged;
            }
            _document = value;
            if (_document != null)
            {
                _document.Pages.CurrentPageChanged += Pages_CurrentPageChanged;
            }
            ClearRecord();
            _horizontalOffset = 0;
            _verticalOffset = 0;
            UpdateDocLayout();
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public float Zoom
        {
            get => (float)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        /// <summary>
        /// The tool that gets input after the plugins; a new tool is initialized and the old one reset.
        /// </summary>
        public EditTool EditTool
        {
            get => (EditTool)GetValue(EditToolProperty);
            set => SetValue(EditToolProperty, value);
        }

        public ObservableCollection<PdfEditorPlugin> Plugins { get; } = new ObservableCollection<PdfEditorPlugin>();

        public UIElementCollection Children => _canvas.Children;

        public Cursor DefaultCursor
        {
            get => _defaultCursor;
            set
            {
                _defaultCursor = value;
                Cursor = value;
            }
        }

        public bool CanUndo => _undoRecord.Count > 0;

        public bool CanRedo => _redoRecord.Count > 0;

        public int CurrentIndex => _document?.Pages.CurrentIndex ?? -1;

        /// <summary>
        /// While false, selecting text does not scroll it into view.
        /// </summary>
        public bool MakeVisibleMethodEnabled { get; set; } = true;

        public double HorizontalOffset => _horizontalOffset;

        public double VerticalOffset => _verticalOffset;

        public double ViewportWidth => ActualWidth;

        public double ViewportHeight => ActualHeight;

        /// <summary>
        /// Pixels per page unit.
        /// </summary>
        private double Scale => Zoom * 96d / 72d;

        public List<int> VisiblePageIndexList
        {
            get
            {
                var list = new List<int>();
                if (_document == null)
                {
                    return list;
                }
                var viewport = GetViewportRect();
                for (int i = 0; i < _document.Pages.Count; i++)
                {
                    if (viewport.IntersectsWith(CalcActualRect(i)))
                    {
                        list.Add(i);
                    }
                }
                return list;
            }
        }

        #endregion

        #region Layout and coordinates

        private double DocumentWidth => (_document == null || _document.Pages.Count == 0 ? 0 : _document.Pages.Max(p => p.Width) * Scale) + 2 * PageGap;

        private double DocumentHeight => (_document == null ? 0 : _document.Pages.Sum(p => p.Height * Scale + PageGap)) + PageGap;

        /// <summary>
        /// The page's rectangle in client coordinates.
        /// </summary>
        public Rect CalcActualRect(int pageIndex)
        {
            double top = PageGap;
            for (int i = 0; i < pageIndex; i++)
            {
                top += _document.Pages[i].Height * Scale + PageGap;
            }
            var page = _document.Pages[pageIndex];
            double width = page.Width * Scale;
            double left = (Math.Max(ActualWidth, DocumentWidth) - width) / 2;
            return new Rect(left - _horizontalOffset, top - _verticalOffset, width, page.Height * Scale);
        }

        public Rect GetViewportRect() => new Rect(0, 0, ActualWidth, ActualHeight);

        public int? GetPageIndexByPoint(Point clientPoint)
        {
            if (_document == null)
            {
                return null;
            }
            for (int i = 0; i < _document.Pages.Count; i++)
            {
                if (CalcActualRect(i).Contains(clientPoint))
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Index of the page under the point, -1 for none.
        /// </summary>
        public int PointInPage(Point clientPoint) => GetPageIndexByPoint(clientPoint) ?? -1;

        public FS_POINTF ClientToPage(int pageIndex, Point clientPoint)
        {
            var rect = CalcActualRect(pageIndex);
            var page = _document.Pages[pageIndex];
            return new FS_POINTF((float)((clientPoint.X - rect.X) / Scale), (float)(page.Height - (clientPoint.Y - rect.Y) / Scale));
        }

        public Point PageToClient(int pageIndex, FS_POINTF pagePoint)
        {
            var rect = CalcActualRect(pageIndex);
            var page = _document.Pages[pageIndex];
            return new Point(rect.X + pagePoint.X * Scale, rect.Y + (page.Height - pagePoint.Y) * Scale);
        }

        public Rect PageToClientRect(int pageIndex, FS_RECTF pageRect)
        {
            return new Rect(PageToClient(pageIndex, new FS_POINTF(pageRect.left, pageRect.top)),
                PageToClient(pageIndex, new FS_POINTF(pageRect.right, pageRect.bottom)));
        }

        public FS_RECTF? GetMarkupAnnotVisibleRect(PdfMarkupAnnotation markupAnnot)
        {
            return markupAnnot?.Rectangle;
        }

        public void SetHorizontalOffset(double offset)
        {
            _horizontalOffset = Math.Max(0, Math.Min(offset, DocumentWidth - ActualWidth));
            InvalidateVisual();
        }

        /// <summary>
        /// Scrolls; the page at the middle of the viewport becomes the current page.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            _verticalOffset = Math.Max(0, Math.Min(offset, DocumentHeight - ActualHeight));
            InvalidateVisual();

            if (_document != null && _document.Pages.Count > 0)
            {
                var visible = VisiblePageIndexList;
                var middle = GetPageIndexByPoint(new Point(ActualWidth / 2, ActualHeight / 2));
                int? current = middle ?? (visible.Count > 0 ? visible[0] : (int?)null);
                if (current.HasValue && current.Value != _document.Pages.CurrentIndex)
                {
                    _document.Pages.CurrentIndex = current.Value;
                }
            }
        }

        public void ScrollToPage(int pageIndex)
        {
            if (_document == null || pageIndex < 0 || pageIndex >= _document.Pages.Count)
            {
                return;
            }
            SetVerticalOffset(_verticalOffset + CalcActualRect(pageIndex).Top - PageGap);
        }

        public void ScrollToPoint(int pageIndex, FS_POINTF pagePoint)
        {
            if (_document == null || pageIndex < 0 || pageIndex >= _document.Pages.Count)
            {
                return;
            }
            var clientPoint = PageToClient(pageIndex, pagePoint);
            SetHorizontalOffset(_horizontalOffset + clientPoint.X);
            SetVerticalOffset(_verticalOffset + clientPoint.Y);
        }

        /// <summary>
        /// Lays the pages out again (after pages or zoom changed) and redraws.
        /// </summary>
        public void UpdateDocLayout()
        {
            SetHorizontalOffset(_horizontalOffset);
            SetVerticalOffset(_verticalOffset);
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _canvas;

        protected override Size MeasureOverride(Size constraint)
        {
            _canvas.Measure(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? DocumentWidth : constraint.Width,
                double.IsInfinity(constraint.Height) ? DocumentHeight : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _canvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.LightGray, null, new Rect(RenderSize));
            if (_document == null)
            {
                return;
            }

            var border = new Pen(Brushes.DarkGray, 1);
            foreach (var pageIndex in VisiblePageIndexList)
            {
                var pageRect = CalcActualRect(pageIndex);
                drawingContext.DrawRectangle(Brushes.White, border, pageRect);
                foreach (var plugin in Plugins.ToArray())
                {
                    plugin.RenderPage(new RenderPageContext(pageIndex, drawingContext));
                }
            }

            // Tools and plugins hear of the finished pages after this pass, when they may change
            // the editor's children.
            if (!_pagesRenderedPending)
            {
                _pagesRenderedPending = true;
                Dispatcher.BeginInvoke(new Action(RaisePagesRendered), DispatcherPriority.Loaded);
            }
        }

        private void RaisePagesRendered()
        {
            _pagesRenderedPending = false;
            var context = new PagesRenderedContext();
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnPagesRendered(context);
            }
            EditTool?.OnPagesRendered(context);
        }

        private void Pages_CurrentPageChanged(object sender, EventArgs e)
        {
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Transactions

        /// <summary>
        /// Runs the transaction at once and records it for Undo; the redo record is dropped.
        /// </summary>
        public void PushTransaction(ITransaction transaction)
        {
            if (transaction == null || _document == null)
            {
                return;
            }

            bool couldUndo = CanUndo, couldRedo = CanRedo;
            transaction.Do(new TransactionDoContext(_document, this));
            _undoRecord.Push(transaction);
            while (_redoRecord.Count > 0)
            {
                _redoRecord.Pop().Dispose();
            }
            RaiseTransactionEvents(couldUndo, couldRedo, new TransactionDoneEventArgs(transaction), (plugin, args) => plugin.OnTransactionDone(args), null);
        }

        public void Undo()
        {
            if (!CanUndo || _document == null)
            {
                return;
            }

            bool couldUndo = CanUndo, couldRedo = CanRedo;
            var transaction = _undoRecord.Pop();
            transaction.Undo(new TransactionUndoContext(_document, this));
            _redoRecord.Push(transaction);
            RaiseTransactionEvents(couldUndo, couldRedo, new TransactionUndoneEventArgs(transaction), (plugin, args) => plugin.OnTransactionUndone(args), Undone);
        }

        public void Redo()
        {
            if (!CanRedo || _document == null)
            {
                return;
            }

            bool couldUndo = CanUndo, couldRedo = CanRedo;
            var transaction = _redoRecord.Pop();
            transaction.Do(new TransactionDoContext(_document, this));
            _undoRecord.Push(transaction);
            RaiseTransactionEvents(couldUndo, couldRedo, new TransactionDoneEventArgs(transaction), (plugin, args) => plugin.OnTransactionDone(args), Redone);
        }

        private void ClearRecord()
        {
            bool couldUndo = CanUndo, couldRedo = CanRedo;
            foreach (var transaction in _undoRecord.Concat(_redoRecord))
            {
                transaction.Dispose();
            }
            _undoRecord.Clear();
            _redoRecord.Clear();
            RaiseRecordChanged(couldUndo, couldRedo);
        }

        /// <summary>
        /// After a transaction ran or was undone: the record's change, then the plugins, then the event (if one).
        /// </summary>
        private void RaiseTransactionEvents<TArgs>(bool couldUndo, bool couldRedo, TArgs args, Action<PdfEditorPlugin, TArgs> notifyPlugin, EventHandler<TArgs> handler)
        {
            RaiseRecordChanged(couldUndo, couldRedo);
            foreach (var plugin in Plugins.ToArray())
            {
                notifyPlugin(plugin, args);
            }
            handler?.Invoke(this, args);
        }

        private void RaiseRecordChanged(bool couldUndo, bool couldRedo)
        {
            if (couldUndo != CanUndo)
            {
                CanUndoChanged?.Invoke(this, EventArgs.Empty);
            }
            if (couldRedo != CanRedo)
            {
                CanRedoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A transaction changed a page: the tool hears of it and the pages are redrawn.
        /// </summary>
        public void RaisePageContentChanged(PageContentChangedEventArgs args)
        {
            EditTool?.OnPageContentChanged(args);
            InvalidateVisual();
        }

        #endregion

        #region Tools, plugins and input

        private void OnEditToolChanged(EditTool oldEditTool, EditTool newEditTool)
        {
            oldEditTool?.Reset();
            newEditTool?.Initialize(new EditToolInitializeContext(this));

            var args = new EditToolChangedEventArgs(oldEditTool, newEditTool);
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnEditToolChanged(args);
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Plugins added to Plugins are initialized, removed ones reset.
        /// </summary>
        private void SyncPlugins()
        {
            foreach (var removed in _initializedPlugins.Except(Plugins).ToArray())
            {
                _initializedPlugins.Remove(removed);
                removed.Reset();
            }
            foreach (var added in Plugins.Except(_initializedPlugins).ToArray())
            {
                _initializedPlugins.Add(added);
                added.Initialize(new PdfEditorPluginInitializeContext(this, _pluginContext));
            }
            InvalidateVisual();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnMouseDown(e);
            }
            EditTool?.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnMouseMove(e);
            }
            EditTool?.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnMouseUp(e);
            }
            EditTool?.OnMouseUp(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            foreach (var plugin in Plugins.ToArray())
            {
                plugin.OnPreviewKeyDown(e);
            }
            EditTool?.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!e.Handled)
            {
                SetVerticalOffset(_verticalOffset - e.Delta);
                e.Handled = true;
            }
        }

        private class PluginContext : IPdfEditorPluginContext
        {
            private readonly PdfEditor _editor;

            public PluginContext(PdfEditor editor)
            {
                _editor = editor;
            }

            public EditTool EditTool => _editor.EditTool;
        }

        #endregion
    }
}
