/*
 * Checks ABTestRelated.GetUserRole against a per-case program folder that holds the channel in
 * appsettings.json and the A/B config in ABTest\CAJReader_ABTest.json. The role is read back
 * through RunInProgram. Weights of 0 and 1 leave "b" as the only role that can be drawn. An open
 * experiment for a listed channel gives "b" and stores it, while a closed experiment or an
 * unlisted channel gives "a".
 */
using System;
using System.IO;
using ABTestManager;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// Each case runs ABTestRelated in a program folder holding the A/B config and
    /// appsettings.json (the channel) of the case, with AppData in the temp folder.
    /// </summary>
    public class ABTestTests : TempProfileTest
    {
        /// <summary>
        /// The experiment applies to these channels only; the PMall case relies on PMall being
        /// absent here.
        /// </summary>
        private const string Platforms = "\"platforms\":[\"OfficialWebsite3\",\"Cloud\"]";

        [Fact]
        public void OpenExperiment_DrawsFromWeights_StoresRole_AndKeepsIt()
        {
            string program = Program("Cloud");
            WriteConfig(program, Experiment("1", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
            Assert.Equal("b", GetUserRole(program, "abUseCajWebApi.txt"));
            Assert.Equal("b", File.ReadAllText(RoleFile("abUseCajWebApi.txt")));

            // The stored role wins over changed weights.
            WriteConfig(program, Experiment("1", "\"ab_config\":[{\"a\":\"1\"},{\"b\":\"0\"}]," + Platforms));
            Assert.Equal("b", GetUserRole(program, "abUseCajWebApi.txt"));
        }

        [Fact]
        public void ClosedExperiment_GivesA()
        {
            string program = Program("Cloud");
            WriteConfig(program, Experiment("0", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
            Assert.Equal("a", GetUserRole(program, "abUseCajWebApi.txt"));
        }

        [Fact]
        public void ChannelNotInPlatforms_GivesA_AndStoresNothing()
        {
            string program = Program("PMall");
            WriteConfig(program, Experiment("1", "\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]," + Platforms));
            Assert.Equal("a", GetUserRole(program, "abUseCajWebApi.txt"));
            Assert.False(File.Exists(RoleFile("abUseCajWebApi.txt")));
        }

        private static string Experiment(string isOpen, string rest)
        {
            // Experiment("1", rest) gives
            // {"abUseCajWebApi":{"isOpen":"1","roleArray":["a","b"],rest}}, whose key matches the
            // role file abUseCajWebApi.txt.
            return "{\"abUseCajWebApi\":{\"isOpen\":\"" + isOpen + "\",\"roleArray\":[\"a\",\"b\"]," + rest + "}}";
        }

        private string Program(string channel)
        {
            // The channel becomes appsettings.json's "platform" value, which
            // AccountConfig.PackageChannel parses.
            string program = ProgramFolder("{\"platform\":\"" + channel + "\"}");
            Directory.CreateDirectory(Path.Combine(program, "ABTest"));
            return program;
        }

        private static void WriteConfig(string program, string json)
        {
            File.WriteAllText(Path.Combine(program, "ABTest", "CAJReader_ABTest.json"), json);
        }

        private string RoleFile(string fileName)
        {
            // Builds the path from the package name and the manager's folder name under the test's
            // AppData rather than through PathUtils.
            return Path.Combine(AppData, "windows.torlavex.CajReader", ABTestRelated.userRoleFoderName, fileName);
        }

        private static string GetUserRole(string program, string fileName)
        {
            // The value comes back in the "role" slot, the first and only name asked for.
            return (string)RunInProgram(program, GetUserRoleInDomain, new[] { "role" }, ("fileName", fileName))[0];
        }

        private static void GetUserRoleInDomain()
        {
            var domain = AppDomain.CurrentDomain;
            // Exchanges values through the current AppDomain's data slots, under the names
            // GetUserRole passes.
            domain.SetData("role", ABTestRelated.GetUserRole((string)domain.GetData("fileName")));
        }
    }
}
