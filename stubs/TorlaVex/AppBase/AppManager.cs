// Stand-in for the TorlaVex SDK's AppManager: app info, a signed-out account, local store and A/B roles.
using System.IO;
using System.Threading.Tasks;
using TorlaVex.AccountPay;
using TorlaVex.Config;
using TorlaVex.Models.App;
using TorlaVex.Tool.Utils;

namespace TorlaVex.AppBase
{
    public class AppManager
    {
        public static AppManager Current { get; } = new AppManager();

        public AppInfo AppInfo { get; } = new AppInfo();
        public Account Account { get; } = new Account();
        public DataManager DataManager { get; } = new DataManager();
        public ABTest ABTest { get; } = new ABTest();
    }

    public class AppInfo
    {
        public PublishPlatform Platform => AccountConfig.PackageChannel;
    }

    /// <summary>
    /// Sign-in stand-in: nobody is ever signed in.
    /// </summary>
    public class Account
    {
        public bool IsLogin => false;

        public User User { get; } = new User();

        public Task<bool> LoginAsync()
        {
            NotAvailableWindow.Show("Sign in", "LoginAsync");
            return Task.FromResult(false);
        }
    }

    public class User
    {
        /// <summary>
        /// False: nothing here sells membership.
        /// </summary>
        public bool IsVip => false;
    }

    public class DataManager
    {
        public LocalStore LocalStore { get; } = new LocalStore();
    }

    /// <summary>
    /// Key/value store kept in the settings file under AppData.
    /// </summary>
    public class LocalStore
    {
        public bool Has(string key) => SettingsStore.Has(key);

        public void Set(string key, string value) => SettingsStore.Set(key, value);
    }

    /// <summary>
    /// A/B roles as the program's A/B manager (ABTestRelated) stores them: one text file per
    /// experiment, named "experiment.txt", in its role folder.
    /// </summary>
    public class ABTest
    {
        // Folder name ABTestRelated.userRoleFoderName gives PathUtils.CreatUserRoleFilePath.
        private const string RoleFolderName = "ABTestRoleFile";

        /// <summary>
        /// True when the stored role of experiment is role; an experiment with no stored role is
        /// no role.
        /// </summary>
        public bool IsRole(string experiment, string role)
        {
            string path = PathUtils.CreatUserRoleFilePath(experiment + ".txt", RoleFolderName);
            if (!File.Exists(path))
            {
                return false;
            }
            return File.ReadAllText(path).Trim() == role;
        }
    }
}
