/*
 * Runs the CAJ web conversion and the A/B role setup against a local CloudServer. A fresh server
 * starts on a free port for each test, and the app's remote service addresses are pointed at it.
 * The conversion tests check the PDF written, the login count that shows a stored token was
 * reused, the message for a refused token, and where the fallback leaves its PDF. The A/B test
 * runs in a copied program folder so that the served weights decide the stored role.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ABTestManager;
using CloudServices;
using SoltaRel.Extensions.API;
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Models;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// The CAJ web conversion and the A/B config against the CloudServices stand-in on 127.0.0.1, with the user's
    /// AppData in a temporary folder.
    /// </summary>
    public class RemoteServicesTests : TempProfileTest
    {
        private readonly CloudServer _server;

        public RemoteServicesTests()
        {
            // The server keeps its files under Dir/server and reads its A/B config from
            // Dir/ab.json, which the A/B test writes.
            _server = new CloudServer(CloudServer.FreePort(), Path.Combine(Dir, "server"), Path.Combine(Dir, "ab.json"));
            _server.Start();
            AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] = _server.CajApiUrl;
            AppRuntime.Default.Host.Config["RemoteServices:BaiduBosEndpoint"] = _server.BosEndpoint;
        }

        /// <summary>
        /// The server is disposed first, then the base class deletes Dir along with the server's
        /// files.
        /// </summary>
        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }

        private string MakeCaj(string name)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("CAJ test file"));
            return path;
        }

        [Fact]
        public async Task CajWebConversion_WritesPdf_AndReusesStoredToken()
        {
            string caj = MakeCaj("thesis.caj");

            // Two runs on the same file. The server sees only one login, so the second run used
            // the token stored by the first. Each run saves to its own path.
            var first = await Caj2PdfWebApi.OpenFileCaj2PdfApi(caj);
            var second = await Caj2PdfWebApi.OpenFileCaj2PdfApi(caj);

            Assert.True(first.Item1, first.Item3);
            Assert.True(second.Item1, second.Item3);
            // A PDF file starts with the four bytes %PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(first.Item2.SavePath), 0, 4));
            Assert.True(File.Exists(second.Item2.SavePath));
            Assert.NotEqual(first.Item2.SavePath, second.Item2.SavePath);
            Assert.Equal(1, _server.LoginCount);
        }

        [Fact]
        public async Task CajWebConversion_TokenRefusedOnAuth_GivesNotSignedInMessage()
        {
            // A token dated now is sent as stored. The server refuses it, and the result reports
            // that without any login being made, so LoginCount stays 0.
            SettingConfig.CajToken = "token-the-server-never-issued";
            SettingConfig.CajTokenCreatTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            var result = await Caj2PdfWebApi.OpenFileCaj2PdfApi(MakeCaj("paper.caj"));

            Assert.False(result.Item1);
            Assert.Equal("暂未登录或token已经过期", result.Item3);
            Assert.Equal(0, _server.LoginCount);
        }

        [Fact]
        public async Task CajWebFallback_LeavesThePdfWhereTheSecondStageReadsIt()
        {
            var toWord = new FileConvertTaskModel(MakeCaj("chapter.caj"), Path.Combine(Dir, "out"), ConvertType.CAJ2Word, "docx");

            // For a CAJ-to-Word task the web step only produces the intermediate PDF at
            // Caj2PdfPath. The .docx is left to the second stage, so SaveFilePath does not exist
            // yet.
            var result = await Caj2PdfWebApi.ConvertCaj2PdfApi(toWord);

            Assert.True(result.Item1, result.Item2);
            Assert.True(File.Exists(toWord.Caj2PdfPath));
            Assert.False(File.Exists(toWord.SaveFilePath));
        }

        [Fact]
        public void ABRouleConfig_StoresTheRoleTheServedWeightsAllow()
        {
            // The served config gives the Cloud channel weight 0 for a and 1 for b, so b is the
            // only role that can be drawn.
            File.WriteAllText(Path.Combine(Dir, "ab.json"),
                "{\"abUseCajWebApi\":{\"isOpen\":\"1\",\"platforms\":[\"Cloud\"],\"ab_config\":[{\"a\":\"0\"},{\"b\":\"1\"}]}}");
            // The program's appsettings.json names the channel and points the A/B config at the stand-in.
            string program = ProgramFolder("{\"platform\":\"Cloud\",\"RemoteServices\":{\"ABTestConfigUrl\":\"" + _server.ABConfigUrl + "\"}}");
            Assert.Equal(new object[] { "b" }, RunInProgram(program, ABRouleConfigInDomain, new[] { "role" }));
            // The role is also stored in a file named after abUseCajWebApi, inside the role folder
            // under AppData.
            Assert.Equal("b", File.ReadAllText(Path.Combine(AccountConfig.AppDataPath, ABTestRelated.userRoleFoderName, ABTestRelated.abUseCajWebApi)));
        }

        /// <summary>
        /// Runs in the program domain so that ABTestRelated reads that folder's appsettings.json.
        /// It hands the chosen role back as domain data.
        /// </summary>
        private static void ABRouleConfigInDomain()
        {
            new ABTestRelated().ABRouleConfig();
            AppDomain.CurrentDomain.SetData("role", ABTestAccountHelper.ABUseCajWebApi);
        }
    }
}
