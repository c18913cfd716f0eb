using System;
using System.Runtime.InteropServices;

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// 网络状态
    /// </summary>
    public static class NetWorkHelp
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// 检查网络是否连接
        /// </summary>
        public static bool IsConnectInternet()
        {
            try
            {
                int Description = 0;
                return InternetGetConnectedState(Description, 0);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
