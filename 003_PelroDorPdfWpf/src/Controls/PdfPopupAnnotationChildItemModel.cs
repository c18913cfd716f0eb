/*
 * Holds one popup annotation's text, contents and modification date, keyed by a PDF object number
 * fixed at construction. Contents has two write paths: the public setter raises ContentsChanged
 * only when the stored value actually changes, which marks a user edit, while SetContentsInternal
 * stores a value without raising it.
 */
using LantanexUI;
using System;


namespace PelroDor.Pdf.Wpf.Controls
{
    public class PdfPopupAnnotationChildItemModel : UIVm
    {
        private string _text;

        private string _contents;

        private string _modificationDate;

        public PdfPopupAnnotationChildItemModel(int popupAnnotObjectDictNumber)
        {
            this.PopupAnnotDictObjectNumber = popupAnnotObjectDictNumber;
        }


        #region Events

        public event EventHandler<EventArgs> ContentsChanged;

        #endregion


        #region Properties

        public int PopupAnnotDictObjectNumber { get; }

        public string Text
        {
            get => this._text;
            set => this.SetValue(ref this._text, value);
        }

        public string Contents
        {
            get => this._contents;
            set
            {
                bool valueChanged = this.SetValue(ref this._contents, value);
                if (valueChanged)
                {
                    this.ContentsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Used when refreshing from the document, so the stored value changes without looking like
        /// a user edit.
        /// </summary>
        public void SetContentsInternal(string contents)
        {
            this.SetValue(ref this._contents, contents, null, nameof(this.Contents));
        }

        public string ModificationDate 
        {
            get => this._modificationDate;
            set => this.SetValue(ref this._modificationDate, value);
        }

        #endregion
    }
}
