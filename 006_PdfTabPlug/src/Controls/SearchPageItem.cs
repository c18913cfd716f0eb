/*
 * Holds one search-scope option whose Text is a language key, and raises change notification when
 * Text is set.
 */
using PdfTabPlug.Enums;
using LantanexUI;

namespace PdfTabPlug.Controls
{
    public class SearchPageItem : UIVm
    {
        private string _text;

        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get => _text;
            set => SetValue(ref _text, value);
        }
    }
}
