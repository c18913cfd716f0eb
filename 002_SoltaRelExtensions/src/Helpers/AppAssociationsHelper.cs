/*
 * Makes this program the current user's handler for the file types listed in FileExtInfos, can
 * undo that, and reports whether it is still the default. Public Regist walks the table and, for
 * each entry, first registers the program and icon for the extension and then makes its ProgID the
 * default. Each of these steps asks its Can method first. With re_regist true both steps always
 * run; with false, each is skipped when the matching query says it is already done. Errors from
 * the association calls are written to Trace and swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// One association entry: the extension, the executable and icon file names (resolved against
    /// the base directory), the ProgID and the type description.
    /// </summary>
    public struct FileExtInfo
    {
        public string ExtType;
        public string IconName;
        public string ExtTypeDesc;
        public string ProgID;
        public string AppName;
    }

    public class AppAssociationsHelper
    {
        private readonly SetDefaultAppLib.AppAssociations _appAssociations = new SetDefaultAppLib.AppAssociations();
        /// <summary>
        /// Only .pdf is listed, and every public operation loops over this array, so an added entry
        /// is registered, made default, removed and checked alike.
        /// </summary>
        public FileExtInfo[] FileExtInfos { get; } = new FileExtInfo[]
        {
            new FileExtInfo
            {
                AppName = "SoltaRel.exe",
                IconName = "pdf.ico",
                ExtType = ".pdf",
                ExtTypeDesc = "PDF Document",
                ProgID = "SoltaRel.pdf"
            }
        };

        #region 注册

        /// <summary>
        /// 注册文件类型关联
        /// </summary>
        /// <param name="item">文件类型信息</param>
        private void Regist(FileExtInfo item, bool re_regist = true)
        {
            if (CanRegist(item, re_regist))
            {
                try
                {
                    _appAssociations.RegistryAppForCurrentUser(GetAppPath(item.AppName),
                        GetIconPath(item.IconName),
                        item.ExtType,
                        item.ProgID,
                        item.ExtTypeDesc);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// With re_regist false, a query that throws counts as not registered, so registration is
        /// still attempted.
        /// </summary>
        private bool CanRegist(FileExtInfo item, bool re_regist = true)
        {
            if (re_regist)
            {
                return true;
            }
            else
            {
                try
                {
                    if (_appAssociations.IsRegistryAppForCurrentUser(GetAppPath(item.AppName),
                        GetIconPath(item.IconName),
                        item.ExtType,
                        item.ProgID,
                        item.ExtTypeDesc))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
                return true;
            }
        }

        #endregion

        #region 设置默认应用

        /// <summary>
        /// 关联
        /// </summary>
        private void SetDefaultApp(FileExtInfo item, bool re_regist = true)
        {
            if (CanSetDefaultApp(item, re_regist))
            {
                try
                {
                    //设置应用为文件关联的默认打开方式
                    _appAssociations.SetAppAsDefaultForCurrentUser(item.ExtType, item.ProgID);
                    //刷新
                    _appAssociations.UpdateExplorerCache();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Same rule as CanRegist: true forces the step, and false is returned only when the query
        /// confirms the ProgID is already the default for the extension.
        /// </summary>
        public bool CanSetDefaultApp(FileExtInfo item, bool re_regist = true)
        {
            if (re_regist)
            {
                return true;
            }
            else
            {
                try
                {
                    if (_appAssociations.IsDefaultAppForCurrentUser(item.ExtType, item.ProgID))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
                return true;
            }
        }

        #endregion

        #region 注册和设置默认应用

        /// <summary>
        /// 注册和设置默认应用
        /// </summary>
        public void Regist(bool re_regist = true)
        {
            foreach (var item in FileExtInfos)
            {
                // For each entry, registration comes before default setting, and each step makes
                // its own Can check, so one can be skipped while the other runs.
                Regist(item, re_regist);
                SetDefaultApp(item, re_regist);
            }
        }

        #endregion

        #region 取消自动关联

        /// <summary>
        /// 取消自动关联
        /// </summary>
        public void Unregist()
        {
            // The try encloses the whole loop, so an exception on one entry ends removal for every
            // entry after it.
            try
            {
                foreach (var item in FileExtInfos)
                {
                    _appAssociations.UnregistryAppForCurrentUser(item.ExtType, item.ProgID);
                    // The Explorer cache is refreshed after each entry's removal, as SetDefaultApp
                    // does after setting a default.
                    _appAssociations.UpdateExplorerCache();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        #endregion

        /// <summary>
        /// Example: with base directory C:\App\ and appName SoltaRel.exe, the result is
        /// C:\App\SoltaRel.exe; GetIconPath works the same way.
        /// </summary>
        public string GetAppPath(string appName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appName);
        }

        public string GetIconPath(string iconName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iconName);
        }

        /// <summary>
        /// 是否为默认应用
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultApp()
        {
            // Returns false at the first entry whose ProgID is not the default; an exception from
            // the query is swallowed and leads to true, as does an empty table.
            try
            {
                foreach (var item in FileExtInfos)
                {
                    if (!_appAssociations.IsDefaultAppForCurrentUser(item.ExtType, item.ProgID))
                    {
                        return false;
                    }
                }

            }
            catch
            {
            }
            return true;
        }
    }
}
