/*
 * Downloads an A/B experiment configuration from RemoteServices:ABTestConfigUrl, saves it as
 * CAJReader_ABTest.json under the app data folder, and turns it into one role string per
 * experiment. downLoadOver parses the saved file once per experiment. analyticalData finds that
 * experiment's entry and checks its platform list against the package channel. roleAssignments
 * then either reuses the role kept in a per-experiment text file or draws one by weighted random
 * choice from ab_config. The result goes to ABTestAccountHelper and back to the text file, so
 * later runs keep it. GetUserRole and HeaderDic read roles back, falling back to a JSON file
 * shipped beside the program.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorlaVex.Config;
using TorlaVex.Tool.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;

namespace ABTestManager
{
    public class ABTestRelated
    {
        /// <summary>
        /// appsettings.json beside the program, then appsettings.{APP_ENVIRONMENT}.json, as the program's host reads them.
        /// </summary>
        public static IConfigurationRoot Settings { get; } = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", true)
            .AddJsonFile($"appsettings.{Environment.GetEnvironmentVariable("APP_ENVIRONMENT") ?? "Production"}.json", true).Build();
        /// <summary>
        /// Read on each access. Both JSON files are optional in the builder, so this is null when
        /// neither defines the key.
        /// </summary>
        public static string Url { get { return Settings["RemoteServices:ABTestConfigUrl"]; } }
        /// <summary>
        /// Shared by all instances and empty until a constructor runs. After that it is the full
        /// path of the configuration file, which DownloadFile writes and downLoadOver reads.
        /// </summary>
        public static string locationPath = "";

        public static string userRoleFileName = "ABTestUserRole.txt";
        public static string userRoleFoderName = "ABTestRoleFile";
        /// <summary>
        /// Each experiment file name minus ".txt" is also that experiment's key in the
        /// configuration JSON, e.g. abPriceTest.txt is looked up as abPriceTest.
        /// </summary>
        public static string abUseCajWebApi = "abUseCajWebApi.txt";
        public static string abPriceTest = "abPriceTest.txt";
        public static string ab20240604PriceTest = "ab20240604PriceTest.txt";
        /// <summary>
        /// A new array on each access. HeaderDic walks it in this order, and downLoadOver evaluates
        /// the same three experiments.
        /// </summary>
        public string[] TestNameArray { get { return new string[] { "abUseCajWebApi", "abPriceTest", "ab20240604PriceTest" }; } }

        //获取随机数实例
        private Random random = new Random();

        public ABTestRelated()
        {
            // Rebuilt from AppDataPath every time, so a second construction does not append the
            // file name twice. The folder check runs before the file name is added.
            locationPath = Path.Combine(AccountConfig.AppDataPath, "ABTest");
            //文件夹不存在，则创建文件夹
            if (!Directory.Exists(locationPath))
            {
                Directory.CreateDirectory(locationPath);
            }

            locationPath = Path.Combine(locationPath, "CAJReader_ABTest.json");
        }

        /// <summary>
        /// 获取指定AB实验的角色
        /// </summary>
        /// <param name="fileName">测试文件名</param>
        /// <returns>AB实验的角色</returns>
        public static string GetLocationABRole(string fileName)
        {
            // Goes through a fresh instance, which also resets locationPath and makes sure the
            // ABTest folder exists.
            return GetUserRole(fileName);
        }

        /// <summary>
        /// 获取AB数据配置文件
        /// </summary>
        public void ABRouleConfig()
        {
            // Overwrites the saved configuration and, when the download succeeds, recomputes every
            // experiment role through downLoadOver.
            DownloadFile(Url, locationPath);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">文件下载地址</param>
        /// <param name="locationPath">下载文件路径文件名</param>
        public void DownloadFile(string url, string locationPath)
        {
            // A failure in the request, response or file write is only printed to the console.
            // downLoadOver is then skipped, so the ABTestAccountHelper values stay as they were.
            try
            {
                //打开网络连接
                HttpWebRequest myre = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse loresinfo = (HttpWebResponse)myre.GetResponse();

                Stream st = loresinfo.GetResponseStream();
                // FileMode.Create truncates an existing file, so the response body fully replaces
                // the old configuration.
                Stream so = new FileStream(locationPath, FileMode.Create);
                long totalDownloadedByte = 0;   //已经下载的字节数
                byte[] by = new byte[2048];
                int osize = st.Read(by, 0, (int)by.Length);
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    so.Write(by, 0, osize);

                    osize = st.Read(by, 0, (int)by.Length);
                }
                // Both streams are closed before downLoadOver so the file is complete when it is
                // read back.
                so.Close();
                st.Close();
                downLoadOver();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void downLoadOver()
        {
            //读取文件
            string textContent = "";
            if (File.Exists(locationPath))
            {
                textContent = File.ReadAllText(locationPath);
            }
            else
            {
                // The fallback builds the same folder path by concatenation with a backslash
                // separator. File.ReadAllText throws if this file is missing too.
                textContent = File.ReadAllText(AccountConfig.AppDataPath + "ABTest\\CAJReader_ABTest.json", System.Text.Encoding.UTF8);
            }

            //获取分流结果
            analyticalData(textContent, abUseCajWebApi);
            analyticalData(textContent, abPriceTest);
            analyticalData(textContent, ab20240604PriceTest);
        }

        /// <summary>
        /// 获取指定AB实验的结果
        /// </summary>
        /// <param name="textContent">AB实验配置数据</param>
        /// <param name="fileName">AB实验的文件名</param>
        /// <returns>AB实验结果</returns>
        public string analyticalData(string textContent, string fileName)
        {
            // Returned on every early exit and from the catch. The catch includes the indexer
            // throwing when the configuration has no key for this experiment.
            string role = "a";
            try
            {
                // The top level maps experiment names to entries. Json.NET keeps nested objects as
                // JObject values, so ToString gives each entry back as JSON text.
                Dictionary<object, object> dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(textContent);
                //再次判断是否为空
                if (dic == null || dic.Count == 0)
                {
                    return "a";
                }
                //根据对应的文件名称获取对应的配置
                ABTestModel keyValuePairs = JsonConvert.DeserializeObject<ABTestModel>(dic[fileName.Replace(".txt", "")].ToString());
                // The entry is found by the file name without ".txt". An entry with no platforms
                // array is treated as applying nowhere.
                if (keyValuePairs.platforms == null)
                {
                    return "a";
                }
                 // Compares against the string form of the package channel. For example, platforms
                 // ["x","y"] applies only when PackageChannel.ToString() is exactly "x" or "y".
                 if (!keyValuePairs.platforms.Contains(AccountConfig.PackageChannel.ToString()))
                {
                    return "a";
                }
                else if (dic.ContainsKey("abUserRole") && fileName.Equals(userRoleFileName))
                {
                    // The branches differ only in key: only the one whose constant equals fileName
                    // can match. Each re-serializes its entry and deserializes it into ABTestModel
                    // before assigning a role.
                    dic.TryGetValue("abUserRole", out object dynamics);
                    var Installation = Newtonsoft.Json.JsonConvert.SerializeObject(dynamics);
                    ABTestModel model = JsonConvert.DeserializeObject<ABTestModel>(Installation);
                    role = roleAssignments(model, fileName);

                }
                else if (dic.ContainsKey("abUseCajWebApi") && fileName.Equals(abUseCajWebApi))
                {
                    dic.TryGetValue("abUseCajWebApi", out object dynamics);
                    var Installation = Newtonsoft.Json.JsonConvert.SerializeObject(dynamics);
                    ABTestModel model = JsonConvert.DeserializeObject<ABTestModel>(Installation);
                    role = roleAssignments(model, fileName);
                }
                else if (dic.ContainsKey("abPriceTest") && fileName.Equals(abPriceTest))
                {
                    dic.TryGetValue("abPriceTest", out object dynamics);
                    var Installation = Newtonsoft.Json.JsonConvert.SerializeObject(dynamics);
                    ABTestModel model = JsonConvert.DeserializeObject<ABTestModel>(Installation);
                    role = roleAssignments(model, fileName);
                }
                else if (dic.ContainsKey("ab20240604PriceTest") && fileName.Equals(ab20240604PriceTest))
                {
                    dic.TryGetValue("ab20240604PriceTest", out object dynamics);
                    var Installation = Newtonsoft.Json.JsonConvert.SerializeObject(dynamics);
                    ABTestModel model = JsonConvert.DeserializeObject<ABTestModel>(Installation);
                    role = roleAssignments(model, fileName);
                }
            }
            catch (Exception e)
            {
                role = "a";
                Console.WriteLine(e.Message);
            }
            return role;

        }

        /// <summary>
        /// 角色指派
        /// </summary>
        public string roleAssignments(ABTestModel model, string fileName)
        {
            string role = "a";
            // Any isOpen other than "1", including null, means the experiment is closed and the
            // role is "a".
            if (model.isOpen == "1")
            {
                string filePath = PathUtils.CreatUserRoleFilePath(fileName, userRoleFoderName);
                //检查文件是否存在
                if (File.Exists(filePath))
                {
                    // Taken as stored, so once a role is saved it stays fixed for this user even
                    // if the server's ratios change.
                    role = File.ReadAllText(filePath);
                }
                else
                {
                    string result = configeRoluTraffic(model);
                    // A role whose first key is an empty string would come back empty; it is
                    // replaced by "a".
                    if (string.IsNullOrEmpty(result))
                    {
                        role = "a";
                    }
                    else
                    {
                        role = result;
                    }
                }
            }
            else
            {
                role = "a";
            }
            // Publishes the role to the static property matching fileName. Any other name only
            // gets the file write below.
            if (fileName.Equals(userRoleFileName))
            {
                ABTestAccountHelper.UsetRole = role;
            }
            else if (fileName.Equals(abUseCajWebApi))
            {
                ABTestAccountHelper.ABUseCajWebApi = role;
            }
            else if (fileName.Equals(abPriceTest))
            {
                ABTestAccountHelper.ABPriceTest = role;
            }
            else if (fileName.Equals(ab20240604PriceTest))
            {
                ABTestAccountHelper.AB20240604PriceTest = role;
            }
            // Always rewrites the role file, "a" included. A closed experiment therefore leaves
            // "a" stored, and a later reopening reuses that instead of drawing.
            PathUtils.TxtFileOverwrite(PathUtils.CreatUserRoleFilePath(fileName, userRoleFoderName), role);
            return role;
        }

        /// <summary>
        /// 根据后台配置的流量比例配置随机分配角色返回 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string configeRoluTraffic(ABTestModel model)
        {
            string role = "a";
            try
            {
                //获取文件数据
                if (model.ab_config != null && model.ab_config.Count > 0)
                {
                    // Each weight is the entry's first value times 100, rounded: "0.3" and "0.7"
                    // give 30 and 70, so max is 100.
                    int max = 0;
                    foreach (Dictionary<string, string> dir in model.ab_config)
                    {
                        // An empty dictionary makes First throw, and the catch then returns "a".
                        var value = dir.Select(x => x.Value).First();
                        float ratio = HttpCline.StrToFloat(value) * 100;
                        max += (int)Math.Round(ratio, 0);
                    }
                    //生成一个0-max的随机数
                    int randomNum = random.Next(0, max);
                    int multiple = 0;
                    foreach (Dictionary<string, string> dir in model.ab_config)
                    {
                        var value = dir.Select(x => x.Value).First();
                        float ratio = HttpCline.StrToFloat(value) * 100;
                        multiple += (int)Math.Round(ratio, 0);
                        if (multiple > randomNum)
                        {
                            role = dir.Select(x => x.Key).First();
                            return role;

                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return role;
        }


        /// <summary>
        /// 没有被分配过指定的实验，则使用配置文件默认分配一个角色
        /// </summary>
        /// <param name="filePath">实验角色文件位置</param>
        /// <param name="fileName">实验名称</param>
        /// <returns>返回使用的角色</returns>
        public string NoRoleAssigned(string filePath, string fileName)
        {
            // An existing but empty role file is treated the same as a missing one.
            string role = "";
            if (File.Exists(filePath))
            {
                role = File.ReadAllText(filePath);
            }

            //未被分配过，使用CAJReader_UI.exe中打包出来的配置文件进行结果分配
            if (string.IsNullOrEmpty(role))
            {
                // Reads the JSON shipped beside the program, with no catch here if it is missing.
                // When the experiment applies to this platform, analyticalData goes on to
                // roleAssignments, which writes the role file so the next call reads it directly.
                string textContent = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "ABTest\\CAJReader_ABTest.json", System.Text.Encoding.UTF8);
                role = analyticalData(textContent, fileName);
            }
            return role;
        }

        /// <summary>
        /// 获取指定实验的角色 缺省值为空
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetUserRole(string fileName)
        {

            // Returns the stored role or, if none is stored, the role decided from the packaged
            // configuration.
            ABTestRelated relate = new ABTestRelated();
            string filePath = PathUtils.CreatUserRoleFilePath(fileName, userRoleFoderName);
            string role = relate.NoRoleAssigned(filePath, fileName);
            return role;
        }

        /// <summary>
        /// 添加AB测试标识头的字典
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Object> HeaderDic()
        {

            ABTestRelated relate = new ABTestRelated();
            Dictionary<string, Object> dic = new Dictionary<string, object>();
            // Builds one entry per experiment name with its role as value, e.g.
            // {"abUseCajWebApi":"a", ...}.
            foreach (string item in relate.TestNameArray)
            {
                try
                {
                    string file = item + ".txt";
                    // An empty role ends the whole loop, so later experiments get no entry. An
                    // exception skips only the current item.
                    if (string.IsNullOrEmpty(GetLocationABRole(file)))
                    {
                        break;
                    }
                    if (item.Equals("abTest"))
                    {
                        file = userRoleFileName;
                    }
                    dic.Add(item, GetLocationABRole(file));
                }
                catch
                {

                }

            }
            return dic;
        }
    }
}
