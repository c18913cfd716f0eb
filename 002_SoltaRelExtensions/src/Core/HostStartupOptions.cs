using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SoltaRel.Extensions.Core
{
    /// <summary>
    /// What a HostStartup delegate may add to: services, configuration sources (relative to the
    /// program's folder) and the environment.
    /// </summary>
    public class HostStartupOptions
    {
        public HostStartupOptions(IAppEnvironment env)
        {
            Env = env;
            Configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory);
        }

        public IServiceCollection Services { get; } = new ServiceCollection();

        public IConfigurationBuilder Configuration { get; }

        public IAppEnvironment Env { get; }
    }
}
