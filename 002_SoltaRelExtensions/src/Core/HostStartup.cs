namespace SoltaRel.Extensions.Core
{
    /// <summary>
    /// 启动时调用的委托
    /// </summary>
    public delegate void HostStartup(HostStartupOptions options);
}
