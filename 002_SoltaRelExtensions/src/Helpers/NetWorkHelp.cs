using SoltaRel.Extensions.API;

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// 网络状态
    /// </summary>
    public static class NetWorkHelp
    {
        /// <summary>
        /// 检查网络是否连接, as the CAJ web conversion checks it
        /// </summary>
        public static bool IsConnectInternet() => Caj2PdfWebApi.IsConnectInternet();
    }
}
