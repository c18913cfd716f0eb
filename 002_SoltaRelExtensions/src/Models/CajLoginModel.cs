/*
 * Exposes the credentials held in AccountConfig as read-only properties, read again at each
 * access.
 */
using TorlaVex.Config;

namespace SoltaRel.Extensions.Models
{
    public class CajLoginModel
    {
        public string username { get => AccountConfig.username; }
        public string password { get => AccountConfig.password; }
    }
}
