/*
 * Builds the application's dependency-injection container and configuration once. Start creates an
 * AppEnvironment and registers default debug logging and JSON configuration files. It then lets
 * the caller's startup delegate add to the same options, builds the service provider and
 * configuration root, and marks the host as started. ServiceProvider, Config, Env and
 * LoggerProvider are meant for use after Start, because their backing fields are null before it
 * runs.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Debug;

namespace SoltaRel.Extensions.Core.Impl
{
    public class SimpleHost : IHost
    {
        private IServiceProvider _serviceProvider;

        private IConfigurationRoot _config;

        private IAppEnvironment _env;

        /// <inheritdoc />
        public IServiceProvider ServiceProvider => _serviceProvider;

        /// <inheritdoc />
        public IConfigurationRoot Config => _config;

        /// <inheritdoc />
        public IAppEnvironment Env => _env;

        /// <inheritdoc />
        public ILoggerProvider LoggerProvider => _serviceProvider.GetRequiredService<ILoggerProvider>();

        /// <inheritdoc />
        public bool IsStart { get; private set; }

        /// <inheritdoc />
        public void Start(HostStartup startup)
        {
            // Later calls return here, so a startup delegate passed to a second Start is never
            // invoked.
            if (IsStart)
            {
                return;
            }
            _env = new AppEnvironment("APP_");
            var options = new HostStartupOptions(_env);
            DefaultStartup(options);

            // Runs after the defaults, so it can add services and configuration sources on top of
            // them; a null delegate is skipped.
            startup?.Invoke(options);

            _serviceProvider = options.Services.BuildServiceProvider();
            // IsStart becomes true only after both the service provider and the configuration are
            // built.
            _config = options.Configuration.Build();
            IsStart = true;
        }

        /// <summary>
        /// Both JSON files are optional, and the environment-specific one is added second so its
        /// keys win. For example, an EnvironmentName of "Production" also loads
        /// appsettings.Production.json.
        /// </summary>
        private void DefaultStartup( HostStartupOptions options)
        {
            options.Services.AddLogging(builder =>
            {
                builder.AddDebug();
            });

            // 这里加载自定义配置
            options.Configuration
                .AddJsonFile("appsettings.json", true)
                .AddJsonFile($"appsettings.{_env.EnvironmentName}.json", true);
        }

    }
}
