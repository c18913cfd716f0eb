/*
 * One stored history entry; PreviewImage holds a file name inside PreviewImageFolder.
 */
namespace SoltaRel.Extensions.Models
{
    public class FileHistoryItem
    {
        public string FileName { get; set; }
        public string PreviewImage { get; set; }
    }
}
