using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;

//系统宿主机统一接口（各种宿主机都需要的通用接口层）
namespace SoltaRel.Extensions.Core
{
    /// <summary>
    /// Common contract for any host: services, configuration, environment and logging.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// ServiceProvider服务提供程序的实例。
        /// </summary>
        IServiceProvider ServiceProvider { get; }
        /// <summary>
        /// IConfigurationRoot应用程序配置集实例。
        /// </summary>
        IConfigurationRoot Config { get; }
        /// <summary>
        /// IAppEnvironment应用程序环境实例。
        /// </summary>
        IAppEnvironment Env { get; }
        /// <summary>
        /// 日志提供程序实例
        /// </summary>
        ILoggerProvider LoggerProvider { get; }

        /// <summary>
        /// 是否启动过
        /// </summary>
        bool IsStart { get; }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="startup">启动委托</param>
        void Start(HostStartup startup);
    }
}
