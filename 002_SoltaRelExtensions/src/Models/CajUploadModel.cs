/*
 * Pairs a cajkey with a cajname as two plain string values.
 */
namespace SoltaRel.Extensions.Models
{
    public class CajUploadModel
    {
        public string cajkey { get; set; }
        public string cajname { get; set; }
    }
}
