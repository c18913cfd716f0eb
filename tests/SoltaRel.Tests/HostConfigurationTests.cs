using System;
using System.IO;
using Newtonsoft.Json.Linq;
using SoltaRel.Extensions.Core;
using Xunit;

namespace SoltaRel.Tests
{
    [Collection("UserProfile")]
    public class HostConfigurationTests
    {
        [Fact]
        public void EnvironmentFileWins_AndSaveWritesIntoAppSettings()
        {
            // AppRuntime reads the program's folder: run it in a domain whose folder is a temp copy.
            var dir = Path.Combine(Path.GetTempPath(), "soltarel-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(dir, Path.GetFileName(dll)));
            }
            File.WriteAllText(Path.Combine(dir, "appsettings.json"), "{\"scale\":\"1\",\"settype\":\"a\",\"other\":\"kept\"}");
            File.WriteAllText(Path.Combine(dir, "appsettings.Testing.json"), "{\"scale\":\"2\"}");
            Environment.SetEnvironmentVariable("APP_ENVIRONMENT", "Testing");
            var domain = AppDomain.CreateDomain("host", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                domain.DoCallBack(SaveSetTypeInRuntime);
                Assert.Equal("2", domain.GetData("scale"));
                Assert.Equal("b", domain.GetData("settype"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("APP_ENVIRONMENT", null);
            }

            var saved = JObject.Parse(File.ReadAllText(Path.Combine(dir, "appsettings.json")));
            Assert.Equal("b", (string)saved["settype"]);
            Assert.Equal("kept", (string)saved["other"]);
            Directory.Delete(dir, true);
        }

        private static void SaveSetTypeInRuntime()
        {
            var runtime = AppRuntime.Default;
            AppDomain.CurrentDomain.SetData("scale", runtime.Host.Config["scale"]);
            runtime.Settings.SetType = "b";
            runtime.Settings.Save();
            AppDomain.CurrentDomain.SetData("settype", runtime.Host.Config["settype"]);
        }
    }
}
