using Microsoft.Extensions.FileProviders;

namespace SoltaRel.Extensions.Core
{
    public interface IAppEnvironment
    {
        /// <summary>
        /// 开发环境的环境名称
        /// </summary>
        string DevelopmentEnvironmentName { get; set; }
        /// <summary>
        /// 预生成环境的环境名称
        /// </summary>
        string StagingEnvironmentName { get; set; }
        /// <summary>
        /// 生产环境的环境名称
        /// </summary>
        string ProductionEnvironmentName { get; set; }

        /// <summary>
        /// The name that the IsX checks compare against.
        /// </summary>
        string EnvironmentName { get; }

        /// <summary>
        /// 是否开发环境
        /// </summary>
        bool IsDevelopment { get; }
        /// <summary>
        /// 是否预生成环境
        /// </summary>
        bool IsStaging { get; }
        /// <summary>
        /// 是否生产环境
        /// </summary>
        bool IsProduction { get; }
        /// <summary>
        /// 是否指定环境
        /// </summary>
        bool IsEnvironment(string environmentName);

        /// <summary>
        /// 读取指定键的值
        /// </summary>
        string Get(string key);
    }
}
