/*
 * Holds a service reply: status code and message, a token, temporary storage credentials with
 * their lifetime as a string, a cajkey, and a task entry shaped by FiledetailModel.
 */
namespace SoltaRel.Extensions.Models
{
    public class CajResponseModel
    {
        public string msg { get; set; }
        public int code { get; set; }
        public string token { get; set; }
        public string accessKeyId { get; set; }
        public string secretAccessKey { get; set; }
        public string securityToken { get; set; }
        public string durationSeconds { get; set; }
        public string cajkey { get;  set; }

        public FiledetailModel task { get;  set; }
    }
}
