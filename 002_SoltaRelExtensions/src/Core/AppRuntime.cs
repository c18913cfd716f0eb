using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SoltaRel.Extensions.Configs;
using SoltaRel.Extensions.Core.Impl;
using SoltaRel.Extensions.Native;

namespace SoltaRel.Extensions.Core
{
    /// <summary>
    /// The program's one host, started on first use, with its settings and loggers.
    /// </summary>
    public class AppRuntime
    {
        private static AppRuntime _default;
        public static AppRuntime Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new AppRuntime();
                }

                return _default;
            }
        }

        private AppSettings _settings;

        private AppRuntime()
        {
            Host = new SimpleHost();
            Host.Start(null);
        }

        public IHost Host { get; }

        /// <summary>
        /// Bound once from the configuration; AppSettings.Save writes it back.
        /// </summary>
        public AppSettings Settings => _settings ??= Host.Config.Get<AppSettings>() ?? new AppSettings();

        public ILogger Logger => Host.LoggerProvider.CreateLogger(nameof(AppRuntime));

        public ILogger CreateLogger<T>()
        {
            return Host.LoggerProvider.CreateLogger(typeof(T).FullName);
        }

        /// <summary>
        /// Called after tabs close: the pages they held are gone, so the working set is trimmed.
        /// </summary>
        public void SetWorkingSizeByTabCount(int tabCount)
        {
            Win32.SetProcessWorkingSetSize(Win32.GetCurrentProcess(), -1, -1);
        }
    }
}
