/*
 * Shows popup editors for root text annotations on the visible pages of a PDF editor, and lets the
 * user move both the annotations and those editors by dragging. A double click on a text
 * annotation toggles its identity in the opened set. After each page render, and after each
 * toggle, editors that are no longer visible are dropped. Editors are then created, filled and
 * placed for opened annotations that are visible. A single-click drag on an annotation, or a drag
 * of a popup editor, is previewed on a custom draw layer. On release it becomes a
 * ChangePdfAnnotationRectangleTransaction pushed to the editor. Initialize must run first, because
 * every handler reads the stored editor and context, and Reset detaches everything again.
 */
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Models;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PelroDor.Pdf.Wpf.Controls;
using static PelroDor.Pdf.Wpf.Controls.PopupAnnotationEditor;
using PelroDor.Pdf.Wpf.Events;
using System.Diagnostics;

namespace PelroDor.Pdf.Wpf.Plugins
{
	public class PopupAnnotationEditPlugin : PdfEditorPlugin
	{
		/// <summary>
		/// Cursor shown while the mouse is over a hit-testable annotation; it is static, so every
		/// plugin instance shares the one loaded from the assembly resource.
		/// </summary>
		private static readonly Cursor _annotHoveredCursor;
		private IPdfEditor _pdfEditor;
		private IPdfEditorPluginContext _pluginContext;

		/// <summary>
		/// Pen for the line drawn from an annotation's corner to its popup editor.
		/// </summary>
		private static readonly Pen _popupLeadLinePen;
		/// <summary>
		/// Fill and border used for both drag previews: the annotation being dragged and the popup
		/// editor being dragged.
		/// </summary>
		private static readonly Brush _draggingAnnotRectFillBrush;
		private static readonly Pen _draggingAnnotRectBorderPen;
		/// <summary>
		/// PDF annotation dictionary key for the annotation rectangle; an annotation is only moved
		/// on drop when its dictionary has this key.
		/// </summary>
		private const string DictionaryKey_Annotation_Rectangle = "Rect";

		/// <summary>
		/// Builds the shared drawing resources and cursor once per type.
		/// </summary>
		static PopupAnnotationEditPlugin()
		{
			_popupLeadLinePen = new Pen
			{
				Brush = Brushes.Black,
				Thickness = 2.0d,
			};

			_draggingAnnotRectFillBrush = new SolidColorBrush(Color.FromArgb(255, 155, 194, 220));
			_draggingAnnotRectBorderPen = new Pen
			{
				Brush = new SolidColorBrush(Color.FromArgb(255, 104, 163, 202)),
			};

			{
				// Cursor file read from the executing assembly's embedded manifest resources by
				// its full resource name.
				var annotHoveredCursorStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PelroDor.Pdf.Wpf.Cursors.ObjectHovered.cur");
				_annotHoveredCursor = new Cursor(annotHoveredCursorStream);
			}

			// Freezing makes these WPF Freezables unmodifiable, so the static instances can be
			// reused by every render without being changed.
			_popupLeadLinePen.Freeze();
			_draggingAnnotRectFillBrush.Freeze();
			_draggingAnnotRectBorderPen.Freeze();
		}

		/// <summary>
		/// The layer exists before this runs, because field initializers run ahead of the
		/// constructor body.
		/// </summary>
		public PopupAnnotationEditPlugin()
		{
			_annotationTipLayer.Rendering += AnnotationTipLayer_Rendering;
		}

		/// <summary>
		/// Stores the editor and context every other member relies on; the Contains check keeps the
		/// draw layer from being added twice if Initialize runs again.
		/// </summary>
		public override void Initialize(PdfEditorPluginInitializeContext initializeContext)
		{
			_pdfEditor = initializeContext.PdfEditor;
			_pluginContext = initializeContext.PluginContext;

			if (_pdfEditor != null)
			{
				if (!_pdfEditor.Children.Contains(_annotationTipLayer))
				{
					_pdfEditor.Children.Add(_annotationTipLayer);
				}
			}
		}

		/// <summary>
		/// Undoes Initialize: every cached editor is removed through RemovePopupEditorCache, so its
		/// handlers are unsubscribed, the layer is detached, and the text-tool subscription is
		/// dropped.
		/// </summary>
		public override void Reset()
		{
			//dispose all resources
			if (_pdfEditor != null)
			{
				// Keys are copied to an array because RemovePopupEditorCache removes entries from
				// the dictionary during the loop.
				foreach (var cacheKey in _annotVisibleEditorCacheDict.Keys.ToArray())
				{
					RemovePopupEditorCache(cacheKey);
				}

				if (_pdfEditor.Children.Contains(_annotationTipLayer))
				{
					_pdfEditor.Children.Remove(_annotationTipLayer);
				}

				if (_pluginContext.EditTool is AddTextAnnotationEditTool addTextAnnotEditTool)
				{
					addTextAnnotEditTool.TextAnnotationAdded -= AddTextAnnotationEditTool_TextAnnotationAdded;
				}
			}

			//reset all vars
			ResetAnnotDragState();
			// ResetAnnotDragState above runs while _pdfEditor is still set, so the mouse capture
			// is released before the editor reference is cleared.
			_openedPopupAnnotIdentities.Clear();
			_pdfEditor = null;
			_pluginContext = null;
			_popupEditorDraggingRect = null;
		}

		/// <summary>
		/// Overlay on the editor that is redrawn through InvalidateVisual whenever lead lines or
		/// drag previews change.
		/// </summary>
		private readonly CustomDrawLayer _annotationTipLayer = new CustomDrawLayer { Name = "AnnotationTipLayer" };

		/// <summary>
		/// Draws the lead lines first and then the two drag previews, so the previews paint over
		/// the lines.
		/// </summary>
		private void AnnotationTipLayer_Rendering(object sender, DrawingContext drawingContext)
		{
			// Any exception is written to Trace and swallowed, so a failure in one draw step stops
			// the rest of this frame without leaving the render handler.
			try
			{
				DrawPopupLeadLines(drawingContext);
				DrawDraggingAnnotState(drawingContext);
				DrawDraggingPopupState(drawingContext);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Draws one line for each cached, visible editor, from the right-top corner of its
		/// annotation's visible rectangle (converted from page to client coordinates) to the
		/// editor's canvas left-top position.
		/// </summary>
		private void DrawPopupLeadLines(DrawingContext drawingContext)
		{
			if (_pdfEditor?.Document == null) { return; }

			var document = _pdfEditor.Document;
			foreach (var cacheKey in _annotVisibleEditorCacheDict.Keys)
			{
				var pageIndex = cacheKey.PageIndex;
				var annotIndex = cacheKey.AnnotIndex;
				var targetAnnot = document.Pages[pageIndex].Annots[annotIndex] as PdfMarkupAnnotation;
				if (targetAnnot == null) { continue; }

				var annotVisibleRect = GetMarkupAnnotVisibleRect(targetAnnot);
				if (annotVisibleRect == null) { continue; }

				var rightTopPoint = new FS_POINTF(annotVisibleRect.Value.right, annotVisibleRect.Value.top);
				var clientRightTopPoint = _pdfEditor.PageToClient(pageIndex, rightTopPoint);

				if (_annotVisibleEditorCacheDict.TryGetValue(cacheKey, out var editorCache))
				{
					var editorTop = Canvas.GetTop(editorCache.AnnotEditor);
					var editorLeft = Canvas.GetLeft(editorCache.AnnotEditor);
					var editorLeftTop = new Point(editorLeft, editorTop);

					drawingContext.DrawLine(_popupLeadLinePen, clientRightTopPoint, editorLeftTop);
				}
			}
		}

		/// <summary>
		/// Preview of an annotation drag: the visible rectangle is shifted by the vector from the
		/// drag start to the current point, both in page coordinates, and then converted to client
		/// coordinates. Nothing is drawn until the pointer has moved.
		/// </summary>
		private void DrawDraggingAnnotState(DrawingContext drawingContext)
		{
			if (_pdfEditor?.Document == null) { return; }
			if (_annotDragState == null) { return; }

			var document = _pdfEditor.Document;
			var annotDragState = _annotDragState.Value;
			if (annotDragState.DraggingAnnotStartPoint != annotDragState.CurrentDraggingPoint)
			{
				var pageIndex = annotDragState.DraggingAnnotIdentity.PageIndex;
				var annotIndex = annotDragState.DraggingAnnotIdentity.AnnotIndex;
				var annotDragStartPoint = annotDragState.DraggingAnnotStartPoint;
				var annotDragCurrentPoint = annotDragState.CurrentDraggingPoint;
				var targetAnnot = document.Pages[pageIndex].Annots[annotIndex] as PdfMarkupAnnotation;
				if (targetAnnot == null) { return; }

				var annotVisibleRect = GetMarkupAnnotVisibleRect(targetAnnot);
				if (annotVisibleRect == null) { return; }

				var offsetVector = annotDragCurrentPoint.Substract(annotDragStartPoint);
				if (offsetVector.X == 0 && offsetVector.Y == 0) { return; }

				var draggingRect = annotVisibleRect.Value.Offset(offsetVector);
				var clientDraggingRect = _pdfEditor.PageToClientRect(pageIndex, draggingRect);
				drawingContext.DrawRectangle(_draggingAnnotRectFillBrush, _draggingAnnotRectBorderPen, clientDraggingRect);
			}
		}

		/// <summary>
		/// The rectangle stored by AnnotEditor_PopupDragging is already in client coordinates and
		/// already clamped to the viewport, so it is drawn as is.
		/// </summary>
		private void DrawDraggingPopupState(DrawingContext drawingContext)
		{
			if (_popupEditorDraggingRect == null) { return; }

			drawingContext.DrawRectangle(_draggingAnnotRectFillBrush, _draggingAnnotRectBorderPen, _popupEditorDraggingRect.Value);
		}

		/// <summary>
		/// Root annotations the user has opened; unlike the editor cache, an entry stays here while
		/// it is scrolled out of view, so its editor is recreated when it becomes visible again.
		/// </summary>
		private readonly HashSet<AnnotIdentity> _openedPopupAnnotIdentities = new HashSet<AnnotIdentity>();
		/// <summary>
		/// Drops each cached editor that IsAnnotEditorCacheVisible now rejects: closed, off-screen,
		/// on a page that is not visible, or pointing at an index out of range.
		/// </summary>
		private void CleanUpInvisiblePopupEditorCaches()
		{
			if (_pdfEditor?.Document == null) { return; }

			foreach (var cacheKey in _annotVisibleEditorCacheDict.Keys.ToArray())
			{
				if (!IsAnnotEditorCacheVisible(cacheKey)) { RemovePopupEditorCache(cacheKey); }
			}
		}

		/// <summary>
		/// Pairs an editor control with its view model so both can be found, and unsubscribed, by
		/// annotation identity; neither may be null.
		/// </summary>
		private struct PopupAnnotEditorCache
		{
			public PopupAnnotEditorCache(PopupAnnotationEditor annotControl, PopupAnnotationEditorViewModel popupAnnotationEditorViewModel)
			{
				AnnotEditor = annotControl ?? throw new ArgumentNullException(nameof(annotControl));
				AnnotEditorViewModel = popupAnnotationEditorViewModel ?? throw new ArgumentNullException(nameof(popupAnnotationEditorViewModel));
			}

			public PopupAnnotationEditor AnnotEditor { get; }
			public PopupAnnotationEditorViewModel AnnotEditorViewModel { get; }
		}

		//Contains only visible popup editor
		private readonly Dictionary<AnnotIdentity, PopupAnnotEditorCache> _annotVisibleEditorCacheDict = new Dictionary<AnnotIdentity, PopupAnnotEditorCache>();
		/// <summary>
		/// Removes the editor from the editor's children and detaches the three handlers attached
		/// in UpdatePopupAnnotEditorCaches; the dictionary entry is removed either way, and an
		/// unknown identity does nothing.
		/// </summary>
		private void RemovePopupEditorCache(AnnotIdentity cacheIdentity)
		{
			if (_annotVisibleEditorCacheDict.TryGetValue(cacheIdentity, out var cache))
			{
				if (_pdfEditor.Children.Contains(cache.AnnotEditor))
				{
					_pdfEditor.Children.Remove(cache.AnnotEditor);
					cache.AnnotEditorViewModel.CloseRequired -= AnnotationEditorVM_CloseRequired;
					cache.AnnotEditor.PopupDragging -= AnnotEditor_PopupDragging;
					cache.AnnotEditor.PopupDragged -= AnnotEditor_PopupDragged;
				}
			}

			_annotVisibleEditorCacheDict.Remove(cacheIdentity);
		}
		/// <summary>
		/// Returns true only when every check passes: the annotation is opened, its page is in the
		/// visible list, both indexes are in range, it is a markup annotation with a visible
		/// rectangle, and that rectangle in client coordinates intersects the viewport. For
		/// example, an opened annotation scrolled entirely above the viewport fails the final
		/// intersection test.
		/// </summary>
		private bool IsAnnotEditorCacheVisible(AnnotIdentity annotIdentity)
		{
			if (_pdfEditor?.Document == null) { return false; }

			if (!_openedPopupAnnotIdentities.Contains(annotIdentity)) { return false; }

			var document = _pdfEditor.Document;
			if (!_pdfEditor.VisiblePageIndexList.Contains(annotIdentity.PageIndex)) { return false; }

			if (annotIdentity.PageIndex < 0 || annotIdentity.PageIndex >= document.Pages.Count) { return false; }
			var page = document.Pages[annotIdentity.PageIndex];

			if (annotIdentity.AnnotIndex < 0 || annotIdentity.AnnotIndex >= page.Annots.Count) { return false; }
			var annot = page.Annots[annotIdentity.AnnotIndex] as PdfMarkupAnnotation;
			if (annot == null) { return false; }

			var annotVisibleRect = GetMarkupAnnotVisibleRect(annot);
			if (annotVisibleRect == null) { return false; }
			var clientVisibleRect = _pdfEditor.PageToClientRect(annotIdentity.PageIndex, annotVisibleRect.Value);

			var viewportRect = _pdfEditor.GetViewportRect();
			var isVisible = viewportRect.IntersectsWith(clientVisibleRect);
			return isVisible;
		}

		/// <summary>
		/// Creates the page's annotation list on first use, then lazily yields the index of each
		/// markup annotation that has no RelationshipAnnotation, meaning a root rather than a
		/// reply.
		/// </summary>
		private IEnumerable<int> GetRootAnnotIndexes(PdfPage page)
		{
			if (page.Annots == null)
			{
				page.CreateAnnotations();
			}

			for (int index = 0; index < page.Annots.Count; index++)
			{
				var annot = page.Annots[index] as PdfMarkupAnnotation;
				if (annot != null && annot.RelationshipAnnotation == null)
				{
					yield return index;
				}
			}
		}

		/// <summary>
		/// For each visible, opened root annotation that has at least one popup, gets or creates
		/// its editor, pushes every popup into the view model and then positions the editor by the
		/// first popup's rectangle.
		/// </summary>
		private void UpdatePopupAnnotEditorCaches()
		{
			if (_pdfEditor?.Document == null) { return; }

			foreach (var pageIndex in _pdfEditor.VisiblePageIndexList)
			{
				var page = _pdfEditor.Document.Pages[pageIndex];
				// The root indexes are materialized before the loop, because the lazy iterator
				// reads page.Annots while this loop adds controls.
				foreach (var rootAnnotIndex in GetRootAnnotIndexes(page).ToList())
				{
					var annotIdentity = new AnnotIdentity(pageIndex, rootAnnotIndex);
					var editorCacheVisible = IsAnnotEditorCacheVisible(annotIdentity);
					if (!editorCacheVisible) { continue; }

					//publish all popup annotation
					var popupAnnots = GetPopupAnnots(page, rootAnnotIndex).ToList();
					if (popupAnnots.Count == 0) { continue; }

					//get or create popup annotation editor, add it to viewport and move it to appropriate position
					if (!_annotVisibleEditorCacheDict.TryGetValue(annotIdentity, out var cacheItem))
					{
						var popupAnnotEditorVM = new PopupAnnotationEditorViewModel(_pdfEditor, pageIndex);
						var popupAnnotEditor = new PopupAnnotationEditor { DataContext = popupAnnotEditorVM };
						cacheItem = new PopupAnnotEditorCache(popupAnnotEditor, popupAnnotEditorVM);
						popupAnnotEditor.PopupDragging += AnnotEditor_PopupDragging;
						popupAnnotEditor.PopupDragged += AnnotEditor_PopupDragged;
						popupAnnotEditorVM.CloseRequired += AnnotationEditorVM_CloseRequired;
						_pdfEditor.Children.Add(popupAnnotEditor);
						_annotVisibleEditorCacheDict.Add(annotIdentity, cacheItem);
						// Forces a layout pass, so ActualWidth and ActualHeight are measured
						// before MoveEditorToApproriatePosition clamps the editor with them.
						popupAnnotEditor.UpdateLayout();
					}

					//update popup annot editor data
					foreach (var popupAnnot in popupAnnots)
					{
						cacheItem.AnnotEditorViewModel.AddOrUpdateChildItem(popupAnnot);
					}

					//move popup annot editor to appropriate position
					MoveEditorToApproriatePosition(pageIndex, popupAnnots[0], cacheItem.AnnotEditor);
				}
			}
		}

		/// <summary>
		/// Places the editor at the client top-left of the popup's rectangle, then shifts it back
		/// into the viewport. For example, with a viewport width of 800, an editor width of 200 and
		/// X = 700, the sum 900 exceeds 800, so X becomes 600.
		/// </summary>
		private void MoveEditorToApproriatePosition(int pageIndex, PdfPopupAnnotation popupAnnot, PopupAnnotationEditor editor)
		{
			if (_pdfEditor == null) { return; }

			var popupAnnotRect = popupAnnot.Rectangle;
			var tragetRect = _pdfEditor.PageToClientRect(pageIndex, popupAnnotRect);

			var location = tragetRect.TopLeft;
			{
				//restrict the editor in viewport
				//left
				if (location.X < 0)
				{
					location.X = 0;
				}
				//right
				else if (location.X + editor.ActualWidth > _pdfEditor.ViewportWidth)
				{
					location.X = _pdfEditor.ViewportWidth - editor.ActualWidth;
				}

				//top
				if (location.Y < 0)
				{
					location.Y = 0;
				}
				//bottom
				else if (location.Y + editor.ActualHeight > _pdfEditor.ViewportHeight)
				{
					location.Y = _pdfEditor.ViewportHeight - editor.ActualHeight;
				}
			}

			//set position of popup annotation editor
			Canvas.SetLeft(editor, location.X);
			Canvas.SetTop(editor, location.Y);
		}

		/// <summary>
		/// Yields each popup annotation on the page that belongs to the root: it starts at the
		/// popup's Parent and follows RelationshipAnnotation links through markup annotations until
		/// it meets the root, matched by reference or by the same dictionary handle. The walk stops
		/// at the first annotation that is not markup.
		/// </summary>
		private IEnumerable<PdfPopupAnnotation> GetPopupAnnots(PdfPage page, int rootAnnotIndex)
		{
			if (page.Annots == null)
			{
				page.CreateAnnotations();
			}
			else
			{
				var rootAnnot = page.Annots[rootAnnotIndex];

				foreach (var popupAnnot in page.Annots.OfType<PdfPopupAnnotation>())
				{
					if (popupAnnot.Parent == null) { continue; }

					var temp = popupAnnot.Parent;
					while (temp != null)
					{
						if (temp == rootAnnot || temp.Dictionary.Handle == rootAnnot.Dictionary.Handle)
						{
							yield return popupAnnot;
							break;
						}

						var relationshipMarkupAnnot = temp as PdfMarkupAnnotation;
						if (relationshipMarkupAnnot == null)
						{
							break;
						}

						temp = relationshipMarkupAnnot.RelationshipAnnotation;
					}
				}
			}
		}

		/// <summary>
		/// Null when no editor is attached, so every caller treats a missing editor like an
		/// annotation with no visible area.
		/// </summary>
		private FS_RECTF? GetMarkupAnnotVisibleRect(PdfMarkupAnnotation markupAnnot)
		{
			return _pdfEditor?.GetMarkupAnnotVisibleRect(markupAnnot);
		}

		/// <summary>
		/// Cleanup runs before the update, so editors that left the view are removed before visible
		/// ones are created or repositioned; the invalidation then redraws the lead lines against
		/// the new positions.
		/// </summary>
		public override void OnPagesRendered(PagesRenderedContext context)
		{
			if (_pdfEditor == null) { return; }

			CleanUpInvisiblePopupEditorCaches();
			UpdatePopupAnnotEditorCaches();
			_annotationTipLayer.InvalidateVisual();

			base.OnPagesRendered(context);
		}

		/// <summary>
		/// Left button only, and only over a root text annotation. A double click toggles it in the
		/// opened set and refreshes the editors. A single click starts a drag, recording the start
		/// point in that annotation's page coordinates.
		/// </summary>
		public override void OnMouseDown(MouseButtonEventArgs args)
		{
			if (args.Handled) { return; }

			if (args.ChangedButton != MouseButton.Left) { return; }

			var mousePoint = args.GetPosition(_pdfEditor);
			var markupAnnotID = GetAnnotIdentityOnPoint(mousePoint);
			if (markupAnnotID != null)
			{
				if (args.ClickCount == 2)
				{
					if (_openedPopupAnnotIdentities.Contains(markupAnnotID.Value))
					{
						_openedPopupAnnotIdentities.Remove(markupAnnotID.Value);
					}
					else
					{
						_openedPopupAnnotIdentities.Add(markupAnnotID.Value);
					}

					CleanUpInvisiblePopupEditorCaches();
					UpdatePopupAnnotEditorCaches();
					_annotationTipLayer.InvalidateVisual();

					args.Handled = true;
				}
				else if (args.ClickCount == 1)
				{
					var pageIndex = markupAnnotID.Value.PageIndex;
					FS_POINTF pagePoint = _pdfEditor.ClientToPage(pageIndex, mousePoint);
					_annotDragState = new AnnotDragState
					{
						DraggingAnnotIdentity = markupAnnotID.Value,
						DraggingAnnotStartPoint = pagePoint,
						CurrentDraggingPoint = pagePoint
					};
					// Capture keeps move and up events coming to the editor even when the pointer
					// leaves it mid-drag; ResetAnnotDragState releases it.
					_pdfEditor.CaptureMouse();
					args.Handled = true;
				}
			}

			base.OnMouseDown(args);
		}

		/// <summary>
		/// During a drag this only updates the current point and redraws the preview. Otherwise it
		/// shows the hover cursor over an annotation, and clears the cursor only when it is this
		/// plugin's cursor, so cursors set by others are left alone.
		/// </summary>
		public override void OnMouseMove(MouseEventArgs args)
		{
			if (args.Handled) { return; }

			var mousePoint = Mouse.GetPosition(_pdfEditor);
			if (_annotDragState != null)
			{
				// Value returns a copy of the struct, so the changed copy must be written back to
				// the field for the update to stick.
				var dragState = _annotDragState.Value;
				var pageIndex = dragState.DraggingAnnotIdentity.PageIndex;
				dragState.CurrentDraggingPoint = _pdfEditor.ClientToPage(pageIndex, mousePoint);
				_annotDragState = dragState;
				_annotationTipLayer.InvalidateVisual();
			}
			else if (GetAnnotIdentityOnPoint(mousePoint) != null)
			{
				_pdfEditor.Cursor = _annotHoveredCursor;
				args.Handled = true;
			}
			else if (_pdfEditor.Cursor == _annotHoveredCursor)
			{
				_pdfEditor.Cursor = null;
				args.Handled = true;
			}
		}

		/// <summary>
		/// Both points are in page coordinates of the dragged annotation's own page, whichever page
		/// the pointer is over.
		/// </summary>
		private struct AnnotDragState
		{
			public AnnotIdentity DraggingAnnotIdentity { get; set; }
			public FS_POINTF DraggingAnnotStartPoint { get; set; }
			public FS_POINTF CurrentDraggingPoint { get; set; }
		}

		/// <summary>
		/// Null when no annotation drag is in progress.
		/// </summary>
		private AnnotDragState? _annotDragState;

		/// <summary>
		/// Ends a drag started in OnMouseDown and releases the mouse capture it took.
		/// </summary>
		private void ResetAnnotDragState()
		{
			_annotDragState = null;
			_pdfEditor?.ReleaseMouseCapture();
		}

		/// <summary>
		/// Marks the event handled when released over an annotation. If a drag is active, a release
		/// at the start point just cancels it; otherwise the annotation rectangle is offset by the
		/// drag vector and the change is pushed as a transaction.
		/// </summary>
		public override void OnMouseUp(MouseButtonEventArgs args)
		{
			if (args.Handled) { return; }

			if (_pdfEditor?.Document == null) { return; }

			if (args.ChangedButton != MouseButton.Left) { return; }

			var document = _pdfEditor.Document;
			var clientEndPoint = args.GetPosition(_pdfEditor);
			var markupAnnotID = GetAnnotIdentityOnPoint(clientEndPoint);
			if (markupAnnotID != null)
			{
				args.Handled = true;
			}

			if (_annotDragState != null)
			{
				var draggingState = _annotDragState.Value;
				var draggingAnnotPageIndex = draggingState.DraggingAnnotIdentity.PageIndex;
				var dragginAnnotIndex = draggingState.DraggingAnnotIdentity.AnnotIndex;
				var endPoint = _pdfEditor.ClientToPage(draggingAnnotPageIndex, clientEndPoint);
				var startPoint = draggingState.DraggingAnnotStartPoint;

				var pdfPage = document.Pages[draggingAnnotPageIndex];
				if (startPoint == endPoint)
				{
					ResetAnnotDragState();
					_annotationTipLayer.InvalidateVisual();
					args.Handled = true;
					return;
				}

				//calculate vector of dragging
				var offsetEndPoint = endPoint;
				// Page bounds in PDF coordinates with the origin at the bottom left: left 0, top
				// at the page height, right at the page width, bottom 0.
				var pageRect = new FS_RECTF(0, pdfPage.Height, pdfPage.Width, 0);
				// When a point is returned, it replaces the end point, so the offset is computed
				// from the start to that point instead of to the raw release point.
				var intersecPoint = GeometryExtensions.GetLineAndRectIntersecPoint(startPoint, offsetEndPoint, pageRect);
				if (intersecPoint != null)
				{ offsetEndPoint = intersecPoint.Value; }
				var offVector = offsetEndPoint.Substract(startPoint);

				var annot = document.GetAnnotation<PdfAnnotation>(draggingAnnotPageIndex, dragginAnnotIndex);
				if (annot != null && annot.Dictionary.ContainsKey(DictionaryKey_Annotation_Rectangle))
				{
					var annotRect = annot.Rectangle;
					var offsetedRect = annotRect.Offset(offVector);
					// The change is recorded as a transaction carrying both the old and new
					// rectangle, rather than being written to the annotation here.
					var transaction = new ChangePdfAnnotationRectangleTransaction(draggingState.DraggingAnnotIdentity, annotRect, offsetedRect);
					_pdfEditor.PushTransaction(transaction);
				}

				ResetAnnotDragState();
				_annotationTipLayer.InvalidateVisual();
				args.Handled = true;
			}
		}

		/// <summary>
		/// Hit test for text annotations only; any other markup type returns false. The point must
		/// already be in the annotation page's coordinates.
		/// </summary>
		private bool IsMouseOnClientMarkupAnnot(FS_POINTF mousePoint, PdfMarkupAnnotation markupAnnotation)
		{
			var textAnnotation = markupAnnotation as PdfTextAnnotation;
			if (textAnnotation != null)
			{
				var annotVisibleRect = GetMarkupAnnotVisibleRect(textAnnotation);
				if (annotVisibleRect == null) { return false; }

				return Helpers.Contains(annotVisibleRect.Value, mousePoint);
			}

			return false;
		}

		/// <summary>
		/// Scans visible pages in list order and their annotations in index order, and returns the
		/// first root text annotation whose visible rectangle contains the point converted to that
		/// page's coordinates.
		/// </summary>
		private AnnotIdentity? GetAnnotIdentityOnPoint(Point clientPoint)
		{
			if (_pdfEditor?.Document == null) { return null; }

			var document = _pdfEditor.Document;
			foreach (var pageIndex in _pdfEditor.VisiblePageIndexList)
			{
				var page = _pdfEditor.Document.Pages[pageIndex];

				var pagePoint = _pdfEditor.ClientToPage(pageIndex, clientPoint);
				if (page.Annots == null)
				{
					page.CreateAnnotations();
				}

				for (int annotIndex = 0; annotIndex < page.Annots.Count; annotIndex++)
				{
					var markupAnnot = page.Annots[annotIndex] as PdfMarkupAnnotation;
					if (markupAnnot == null) { continue; }
					if (markupAnnot.RelationshipAnnotation != null) { continue; }

					if (IsMouseOnClientMarkupAnnot(pagePoint, markupAnnot))
					{
						return new AnnotIdentity(pageIndex, annotIndex);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Moves the rectangle without resizing it. Right and bottom are checked after left and
		/// top, so a rectangle larger than the bound ends up aligned to the right or bottom edge.
		/// For example, with bounds 0..800, a 900-wide rectangle at left 0 is shifted by -100.
		/// </summary>
		private static void RestrictRectInBound(ref Rect rect, Rect boundRect)
		{
			//left
			if (rect.Left < boundRect.Left)
			{
				rect.Offset(boundRect.Left - rect.Left, 0);
			}

			//right
			if (rect.Right > boundRect.Right)
			{
				rect.Offset(boundRect.Right - rect.Right, 0);
			}

			//top
			if (rect.Top < boundRect.Top)
			{
				rect.Offset(0, boundRect.Top - rect.Top);
			}
			//bottom
			if (rect.Bottom > boundRect.Bottom)
			{
				rect.Offset(0, boundRect.Bottom - rect.Bottom);
			}
		}

		/// <summary>
		/// Client-coordinate preview of a popup editor being dragged; null when no popup drag is
		/// active.
		/// </summary>
		private Rect? _popupEditorDraggingRect;
		/// <summary>
		/// Computes where the editor would land, its canvas position plus the mouse delta since the
		/// press, clamped to the viewport. Only the preview is stored; the editor control itself
		/// does not move here.
		/// </summary>
		private void AnnotEditor_PopupDragging(object sender, PopupDragEventArgs args)
		{
			var editor = sender as PopupAnnotationEditor;
			if (editor == null) { return; }

			if (!(editor.DataContext is PopupAnnotationEditorViewModel)) { return; }

			var deltaVector = args.CurrentMousePoint - args.MouseDownPoint;
			var canvasLeft = Canvas.GetLeft(editor);
			var canvasTop = Canvas.GetTop(editor);
			var editorWidth = editor.ActualWidth;
			var editorHeight = editor.ActualHeight;
			var viewportRect = _pdfEditor.GetViewportRect();
			var editorRect = new Rect(canvasLeft, canvasTop, editorWidth, editorHeight);
			editorRect.Offset(deltaVector);

			//restrict the editor in viewport
			RestrictRectInBound(ref editorRect, viewportRect);

			_popupEditorDraggingRect = editorRect;
			_annotationTipLayer.InvalidateVisual();
		}

		/// <summary>
		/// On drop, clears the preview and recomputes the same clamped rectangle. Its top-left is
		/// converted to page coordinates, and the popup whose dictionary object number matches the
		/// view model's root popup is shifted there through a transaction.
		/// </summary>
		private void AnnotEditor_PopupDragged(object sender, PopupDragEventArgs args)
		{
			_popupEditorDraggingRect = null;
			_annotationTipLayer.InvalidateVisual();

			var editor = sender as PopupAnnotationEditor;
			if (editor == null) { return; }

			var popupAnnotationEditorVM = editor.DataContext as PopupAnnotationEditorViewModel;
			if (popupAnnotationEditorVM == null) { return; }

			if (_pdfEditor?.Document == null) { return; }

			var deltaVector = args.CurrentMousePoint - args.MouseDownPoint;
			var canvasLeft = Canvas.GetLeft(editor);
			var canvasTop = Canvas.GetTop(editor);
			var editorWidth = editor.ActualWidth;
			var editorHeight = editor.ActualHeight;
			var viewportRect = _pdfEditor.GetViewportRect();
			var editorRect = new Rect(canvasLeft, canvasTop, editorWidth, editorHeight);
			editorRect.Offset(deltaVector);

			//restrict the editor in viewport
			RestrictRectInBound(ref editorRect, viewportRect);

			var editorLeft = editorRect.Left;
			var editorTop = editorRect.Top;
			var editorLoc = new Point(editorLeft, editorTop);
			var pagePoint = _pdfEditor.ClientToPage(popupAnnotationEditorVM.PageIndex, editorLoc);
			var document = _pdfEditor.Document;

			//update annotation raw data
			var annotIndexes = new List<int>();
			{
				// An editor with no child items has no root popup to move, so the drop is ignored.
				if(popupAnnotationEditorVM.AnnotationChildItems.Count == 0) { return; }
				var rootAnnotDictObjNumber = popupAnnotationEditorVM.GetRootPopupAnnotDictObjectNumber();
				var page = document.Pages[popupAnnotationEditorVM.PageIndex];
				for (int annotIndex = 0; annotIndex < page.Annots.Count; annotIndex++)
				{
					var popupAnnot = page.Annots[annotIndex] as PdfPopupAnnotation;
					if (popupAnnot != null)
					{
						if (popupAnnot.Dictionary.ObjectNumber == rootAnnotDictObjNumber)
						{
							annotIndexes.Add(annotIndex);
							break;
						}
					}
				}
			}
			if (annotIndexes.Count == 0) { return; }

			var rootAnnotIndex = annotIndexes[0];
			var orginalRect = document.Pages[popupAnnotationEditorVM.PageIndex].Annots[rootAnnotIndex].Rectangle;
			// The anchor is the rectangle's left and top in PDF units. For example, an original
			// left-top of (100, 700) and a new point of (150, 650) give an offset of (50, -50),
			// which moves the popup right and down on the page.
			var orginalLocation = new FS_POINTF(orginalRect.left, orginalRect.top);
			var newRect = orginalRect.Offset(pagePoint.Substract(orginalLocation));
			var transaction = new ChangePdfAnnotationRectangleTransaction(new AnnotIdentity(popupAnnotationEditorVM.PageIndex, rootAnnotIndex), orginalRect, newRect);
			_pdfEditor.PushTransaction(transaction);
		}

		/// <summary>
		/// Finds the cache entry owned by the requesting view model and removes its identity from
		/// the opened set, so the next update does not recreate the editor, before removing the
		/// editor.
		/// </summary>
		private void AnnotationEditorVM_CloseRequired(object sender, EventArgs e)
		{
			if (sender is PopupAnnotationEditorViewModel editorVM)
			{
				foreach (var idenity in _annotVisibleEditorCacheDict.Keys.ToArray())
				{
					if (_annotVisibleEditorCacheDict[idenity].AnnotEditorViewModel == editorVM)
					{
						_openedPopupAnnotIdentities.Remove(idenity);
						RemovePopupEditorCache(idenity);
						_annotationTipLayer.InvalidateVisual();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Moves the TextAnnotationAdded subscription from the old tool to the new one; removing
		/// before adding keeps the handler from being attached twice to the same tool.
		/// </summary>
		public override void OnEditToolChanged(EditToolChangedEventArgs args)
		{
			if (args.OldEditTool is AddTextAnnotationEditTool oldAddTextAnnotEditTool)
			{
				oldAddTextAnnotEditTool.TextAnnotationAdded -= AddTextAnnotationEditTool_TextAnnotationAdded;
			}

			if (args.NewEditTool is AddTextAnnotationEditTool newAddTextAnnotEditTool)
			{
				newAddTextAnnotEditTool.TextAnnotationAdded -= AddTextAnnotationEditTool_TextAnnotationAdded;
				newAddTextAnnotEditTool.TextAnnotationAdded += AddTextAnnotationEditTool_TextAnnotationAdded;
			}

			base.OnEditToolChanged(args);
		}

		/// <summary>
		/// A newly added text annotation is opened at once, so its popup editor appears as soon as
		/// it is visible and has popups.
		/// </summary>
		private void AddTextAnnotationEditTool_TextAnnotationAdded(object sender, AddTextAnnotationEditTool.TextAnnotationAddedEventArgs args)
		{
			var pageIndex = args.PageIndex;
			var textAnnotInsertIndex = args.TextAnnotInsertIndex;
			var annotIdentity = new AnnotIdentity(pageIndex, textAnnotInsertIndex);
			_openedPopupAnnotIdentities.Add(annotIdentity);
			UpdatePopupAnnotEditorCaches();
		}

		/// <summary>
		/// Undoing an added text annotation closes every open editor and clears the opened set, not
		/// only the editor of the annotation that was undone.
		/// </summary>
		public override void OnTransactionUndone(TransactionUndoneEventArgs args)
		{
			if (args.Transaction is AddTextAnnotationTransaction op)
			{
				if (!op.PageIndex.HasValue) { return; }
				var pageIndex = op.PageIndex.Value;
				var textInsertIndex = op.TextInsertIndex;

				foreach (var annotIdentity in _openedPopupAnnotIdentities)
				{
					RemovePopupEditorCache(annotIdentity);
				}

				_openedPopupAnnotIdentities.Clear();
			}

			base.OnTransactionUndone(args);
		}

		/// <summary>
		/// Deleting a text annotation likewise closes every open editor and clears the opened set.
		/// </summary>
		public override void OnTransactionDone(TransactionDoneEventArgs args)
		{
			if (args.Transaction is DelTextAnnotationTransaction op)
			{
				if (!op.PageIndex.HasValue) { return; }
				var pageIndex = op.PageIndex.Value;
				var textAnnotIndex = op.TextAnnotIndex;

				foreach (var annotIdentity in _openedPopupAnnotIdentities)
				{
					RemovePopupEditorCache(annotIdentity);
				}

				_openedPopupAnnotIdentities.Clear();
			}

			base.OnTransactionDone(args);
		}
	}
}
