using System;
using System.IO;
using ABTestManager;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// Each case runs ABTestRelated in a domain whose program folder is a temp copy holding the
    /// A/B config and appsettings.json (the channel) of the case; AppData points at a temp folder
    /// (in the collection of the other tests that move it).
    /// </summary>
    [Collection("UserProfile")]
    public class ABTestTests
    {
        private const string Platforms = "\"platforms\":[\"OfficialWebsite3\",\"Cloud\"]";

        [Fact]
        public void OpenExperiment_DrawsFromWeights_StoresRole_AndKeepsIt()
        {
            using (var env = new ProgramFolder("Cloud"))
            {
                env.WriteConfig(Experiment("1", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
                Assert.Equal("b", env.GetUserRole("abUseCajWebApi.txt"));
                Assert.Equal("b", File.ReadAllText(env.RoleFile("abUseCajWebApi.txt")));

                // The stored role wins over changed weights.
                env.WriteConfig(Experiment("1", "\"ab_config\":[{\"a\":\"1\"},{\"b\":\"0\"}]," + Platforms));
                Assert.Equal("b", env.GetUserRole("abUseCajWebApi.txt"));
            }
        }

        [Fact]
        public void ClosedExperiment_GivesA()
        {
            using (var env = new ProgramFolder("Cloud"))
            {
                env.WriteConfig(Experiment("0", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
                Assert.Equal("a", env.GetUserRole("abUseCajWebApi.txt"));
            }
        }

        [Fact]
        public void ChannelNotInPlatforms_GivesA_AndStoresNothing()
        {
            using (var env = new ProgramFolder("PMall"))
            {
                env.WriteConfig(Experiment("1", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
                Assert.Equal("a", env.GetUserRole("abUseCajWebApi.txt"));
                Assert.False(File.Exists(env.RoleFile("abUseCajWebApi.txt")));
            }
        }

        private static string Experiment(string isOpen, string rest)
        {
            return "{\"abUseCajWebApi\":{\"isOpen\":\"" + isOpen + "\",\"roleArray\":[\"a\",\"b\"]," + rest + "}}";
        }

        private sealed class ProgramFolder : IDisposable
        {
            private readonly string _root = Path.Combine(Path.GetTempPath(), "soltarel-ab-" + Guid.NewGuid().ToString("N"));
            private readonly string _program;
            private readonly string _appData;
            private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

            public ProgramFolder(string channel)
            {
                _program = Path.Combine(_root, "program");
                _appData = Path.Combine(_root, "appdata");
                Directory.CreateDirectory(Path.Combine(_program, "ABTest"));
                Directory.CreateDirectory(_appData);
                foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    File.Copy(dll, Path.Combine(_program, Path.GetFileName(dll)));
                }
                File.WriteAllText(Path.Combine(_program, "appsettings.json"), "{\"platform\":\"" + channel + "\"}");
                // Mono takes the user's ApplicationData folder from XDG_CONFIG_HOME.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
                Assert.StartsWith(_appData, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }

            public void WriteConfig(string json)
            {
                File.WriteAllText(Path.Combine(_program, "ABTest", "CAJReader_ABTest.json"), json);
            }

            public string RoleFile(string fileName)
            {
                return Path.Combine(_appData, "windows.torlavex.CajReader", ABTestRelated.userRoleFoderName, fileName);
            }

            public string GetUserRole(string fileName)
            {
                var domain = AppDomain.CreateDomain("ab", null, new AppDomainSetup { ApplicationBase = _program + Path.DirectorySeparatorChar });
                try
                {
                    domain.SetData("fileName", fileName);
                    domain.DoCallBack(GetUserRoleInDomain);
                    return (string)domain.GetData("role");
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }

            private static void GetUserRoleInDomain()
            {
                var domain = AppDomain.CurrentDomain;
                domain.SetData("role", ABTestRelated.GetUserRole((string)domain.GetData("fileName")));
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
                Directory.Delete(_root, true);
            }
        }
    }
}
