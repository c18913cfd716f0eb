/*
 * Keeps the child items of one popup annotation thread on a single page in step with the document,
 * and writes user edits back. AddOrUpdateChildItem copies fields from a PdfPopupAnnotation into
 * the item with the same object number, creating and subscribing a new item the first time that
 * number appears. When an item's Contents later changes, the handler finds that annotation's
 * current index on the page and pushes a contents-change transaction to the editor. CloseCommand
 * only raises CloseRequired, leaving the closing to its listeners.
 */
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Models;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using LantanexUI;

namespace PelroDor.Pdf.Wpf.Controls
{
    public class PopupAnnotationEditorViewModel : UIVm
    {
        private readonly IPdfEditor _pdfEditor;

        private ICommand _closeCommand;


        public PopupAnnotationEditorViewModel(IPdfEditor pdfEditor, int pageIndex)
        {
            this._pdfEditor = pdfEditor ?? throw new ArgumentNullException(nameof(pdfEditor));
            this.PageIndex = pageIndex;
        }


        #region Events

        public event EventHandler CloseRequired;

        #endregion


        #region Properties

        public int PageIndex { get; }

        public ObservableCollection<PdfPopupAnnotationChildItemModel> AnnotationChildItems { get; } = new ObservableCollection<PdfPopupAnnotationChildItemModel>();

        public ICommand CloseCommand => this.EnsureCommand(this.Close);

        #endregion


        #region Command methods

        private void Close()
        {
            this.CloseRequired?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        #region Public methods

        /// <summary>
        /// The first item added is treated as the root; the result is null while no item has been
        /// added.
        /// </summary>
        public int? GetRootPopupAnnotDictObjectNumber()
        {
            if (this.AnnotationChildItems.Count == 0)
            {
                return null;
            }

            return this.AnnotationChildItems[0].PopupAnnotDictObjectNumber;
        }

        public void AddOrUpdateChildItem(PdfPopupAnnotation popupAnnot)
        {
            int objNum = popupAnnot.Dictionary.ObjectNumber;
            // Matching by dictionary object number makes a repeated call for the same annotation
            // update its existing item instead of adding a duplicate.
            var childItem = this.AnnotationChildItems.FirstOrDefault(p => p.PopupAnnotDictObjectNumber == objNum);
            if (childItem == null)
            {
                childItem = new PdfPopupAnnotationChildItemModel(objNum);
                childItem.ContentsChanged += this.ChildItem_ContentsChanged;
                this.AnnotationChildItems.Add(childItem);
            }

            childItem.Text = popupAnnot.Text;
            // The internal setter keeps this document-to-view refresh from raising
            // ContentsChanged, which would otherwise push a transaction carrying a value that came
            // from the document.
            childItem.SetContentsInternal(popupAnnot.Contents);
            childItem.ModificationDate = popupAnnot.ModificationDate;
        }

        private void ChildItem_ContentsChanged(object sender, EventArgs e)
        {
            if (!(sender is PdfPopupAnnotationChildItemModel childItem))
            {
                return;
            }

            // Each guard returns silently, so the edit is dropped when no document is open, the
            // page index is outside the page count, or the annotation is no longer on the page.
            if (this._pdfEditor.Document == null)
            {
                return;
            }
            PdfDocument document = this._pdfEditor.Document;


            if (this.PageIndex < 0 || this.PageIndex >= document.Pages.Count)
            {
                return;
            }
            PdfPage pdfPage = document.Pages[this.PageIndex];

            int? popupAnnotIndex = null;
            // The transaction addresses the annotation by position, so its index is found at edit
            // time by scanning the page's annotations for the item's object number rather than
            // being stored.
            for (int i = 0; i < pdfPage.Annots.Count; ++i)
            {
                if (pdfPage.Annots[i].Dictionary.ObjectNumber == childItem.PopupAnnotDictObjectNumber)
                {
                    popupAnnotIndex = i;
                    break;
                }
            }


            if (!popupAnnotIndex.HasValue)
            {
                return;
            }

            var transaction = new ChangePdfPopupAnnotationContentsTransaction(
                    new AnnotIdentity(this.PageIndex, popupAnnotIndex.Value),
                    childItem.Contents);
            this._pdfEditor.PushTransaction(transaction);
        }

        #endregion
    }
}
