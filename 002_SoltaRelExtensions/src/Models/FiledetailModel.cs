/*
 * Holds one conversion task's details as strings: time, status, CAJ file name, PDF download link,
 * key, page count and menus.
 */
namespace SoltaRel.Extensions.Models
{
   public   class FiledetailModel
    {
        public string taskTime { get; set; }
        public string taskStatus { get; set; }
        public string cajFileName { get; set; }
        public string pdfDownloadUrl { get; set; }
        public string cajKey { get; set; }
        public  string pdfPagesNum { get; set; }
        public string  pdfMenus { get; set; }
    }
}
