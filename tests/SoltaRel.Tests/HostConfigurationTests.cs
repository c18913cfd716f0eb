/*
 * Checks that the host configuration lays appsettings.<environment>.json over appsettings.json. It
 * also checks that saving the settings writes back into appsettings.json and keeps keys it does
 * not know. The checks run in a separate AppDomain based in a copied program folder, and the
 * values come back as domain data.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using SoltaRel.Extensions.Core;
using Xunit;

namespace SoltaRel.Tests
{
    public class HostConfigurationTests : TempProfileTest
    {
        [Fact]
        public void EnvironmentFileWins_AndSaveWritesIntoAppSettings()
        {
            // AppRuntime reads the program's folder: run it in a program folder under Dir.
            string program = ProgramFolder("{\"scale\":\"1\",\"settype\":\"a\",\"other\":\"kept\"}");
            File.WriteAllText(Path.Combine(program, "appsettings.Testing.json"), "{\"scale\":\"2\"}");
            // APP_ENVIRONMENT selects the Testing file. It is cleared in finally so that later
            // tests see only appsettings.json.
            Environment.SetEnvironmentVariable("APP_ENVIRONMENT", "Testing");
            try
            {
                var values = RunInProgram(program, SaveSetTypeInRuntime, new[] { "scale", "settype" });
                Assert.Equal(new object[] { "2", "b" }, values);
            }
            finally
            {
                Environment.SetEnvironmentVariable("APP_ENVIRONMENT", null);
            }

            var saved = JObject.Parse(File.ReadAllText(Path.Combine(program, "appsettings.json")));
            Assert.Equal("b", (string)saved["settype"]);
            Assert.Equal("kept", (string)saved["other"]);
        }

        /// <summary>
        /// Runs inside the program domain. It reads scale before saving and settype after Save, so
        /// the second value shows that the saved setting is visible through Host.Config.
        /// </summary>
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
