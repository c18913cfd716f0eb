/*
 * Tells which deployment environment the process runs in by comparing one environment variable
 * against three settable names.
 */
using System;

namespace SoltaRel.Extensions.Core
{
    /// <summary>
    /// Environment read from environment variables that start with the prefix: the environment
    /// name is {prefix}ENVIRONMENT (Production when unset), Get(key) reads {prefix}{key}.
    /// </summary>
    public class AppEnvironment : IAppEnvironment
    {
        private readonly string _prefix;

        public AppEnvironment(string prefix)
        {
            // A null prefix becomes empty, so variables are then read by the bare key.
            _prefix = prefix ?? string.Empty;
        }

        public string DevelopmentEnvironmentName { get; set; } = "Development";
        public string StagingEnvironmentName { get; set; } = "Staging";
        public string ProductionEnvironmentName { get; set; } = "Production";

        /// <summary>
        /// With prefix APP_ this reads APP_ENVIRONMENT; when it is unset the name is
        /// ProductionEnvironmentName, so IsProduction is true.
        /// </summary>
        public string EnvironmentName => Get("ENVIRONMENT") ?? ProductionEnvironmentName;

        public bool IsDevelopment => IsEnvironment(DevelopmentEnvironmentName);
        public bool IsStaging => IsEnvironment(StagingEnvironmentName);
        public bool IsProduction => IsEnvironment(ProductionEnvironmentName);

        public bool IsEnvironment(string environmentName)
        {
            // Case is ignored, so a variable set to development still counts as Development.
            return string.Equals(EnvironmentName, environmentName, StringComparison.OrdinalIgnoreCase);
        }

        public string Get(string key)
        {
            return Environment.GetEnvironmentVariable(_prefix + key);
        }
    }
}
