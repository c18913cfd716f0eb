/*
 * Bindable view model for one file shown in a sidebar group, holding display text, file path,
 * favorite flag and preview image path, each set through UIVm's SetValue.
 */
using SoltaRel.Extensions.Enums;
using LantanexUI;

namespace SoltaRel.Extensions.Models
{
    /// <summary>
    /// 侧边栏文件预览Item
    /// </summary>
    public class FilePreviewItem : UIVm
    {
        /// <summary>
        /// 文件名
        /// </summary>
        private string _text;

        /// <summary>
        /// 文件路径
        /// </summary>
        private string _fileName;

        private bool isFavorite;
        private string _previewImagePath;

        /// <summary>
        /// The parameterless constructor does nothing; all state comes from the property setters.
        /// </summary>
        public FilePreviewItem()
        { }

        ~FilePreviewItem()
        { }

        /// <summary>
        /// 文件名
        /// </summary>
        public string Text
        {
            get => _text;
            set => this.SetValue(ref _text, value);
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set => this.SetValue(ref _fileName, value);
        }

        /// <summary>
        /// Only stored here; this class does not read or change any favorites list.
        /// </summary>
        public bool IsFavorite
        {
            get { return isFavorite; }
            set { this.SetValue(ref isFavorite, value); }
        }

        public string PreviewImagePath
        {
            get { return _previewImagePath; }
            set { this.SetValue(ref _previewImagePath, value); }
        }
    }
}
