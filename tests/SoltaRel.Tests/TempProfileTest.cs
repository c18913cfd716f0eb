using System;
using System.IO;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// Base of the tests that touch the user's profile or the program's folder: everything goes
    /// under the temp folder Dir. Its "appdata" stands in for the roaming AppData folder (Mono reads
    /// it from XDG_CONFIG_HOME) until Dispose. These tests share one collection, so they never run
    /// side by side.
    /// </summary>
    [Collection("UserProfile")]
    public abstract class TempProfileTest : IDisposable
    {
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        protected TempProfileTest()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        protected string Dir { get; } = Path.Combine(Path.GetTempPath(), "soltarel-" + Guid.NewGuid().ToString("N"));

        protected string AppData => Path.Combine(Dir, "appdata");

        /// <summary>
        /// Dir/program: a copy of the test's assemblies with the given appsettings.json, as the
        /// folder of a program whose code reads the files beside it.
        /// </summary>
        protected string ProgramFolder(string appSettingsJson)
        {
            string program = Path.Combine(Dir, "program");
            Directory.CreateDirectory(program);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                {
                    File.Copy(file, Path.Combine(program, Path.GetFileName(file)), true);
                }
            }
            File.WriteAllText(Path.Combine(program, "appsettings.json"), appSettingsJson);
            return program;
        }

        /// <summary>
        /// Runs the callback in a domain whose program folder is the given one and returns the
        /// domain data it left under each key; the domain is unloaded after.
        /// </summary>
        protected static object[] RunInProgram(string program, CrossAppDomainDelegate callback, string[] keys, params (string Key, object Value)[] data)
        {
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = program + Path.DirectorySeparatorChar });
            try
            {
                foreach (var (key, value) in data)
                {
                    domain.SetData(key, value);
                }
                domain.DoCallBack(callback);
                return Array.ConvertAll(keys, domain.GetData);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
