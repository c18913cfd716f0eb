/*
 * Base view model for a tab's page. Subclasses override LoadCore, UnloadCore, GetPreviewImage,
 * Save, Print and the undo members, while this class supplies background loading with loading and
 * error flags, bound commands and usage reports. Load runs LoadCore off the calling thread and
 * raises LoadCompleted only when LoadCore returns true. The tab bar calls Unload when a tab is
 * closed. The base LoadCore returns false, and the other base members only send reports or do
 * nothing.
 */
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Plugs;
using LantanexUI;
using TorlaVex.AnalysisReport;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SoltaRel.Extensions.Controls
{
    public class TabPageVm : UIVm
    {
        public string[] Args { get; set; }
        public IPagePlug PagePlug { get; set; }
        /// <summary>
        /// Exceptions from GetPreviewImage are swallowed here, so a bound image shows nothing
        /// instead of failing.
        /// </summary>
        public  System.Windows.Media.ImageSource? PreviewImageSource
        {
            get
            {
                try
                {
                    return GetPreviewImage();
                }
                catch
                {
                    return null;
                }
            }
        }

        bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetValue(ref _isLoading, value);
            }
        }
        bool _loadError;
        public bool LoadError
        {
            get
            {
                return _loadError;
            }
            set
            {
                SetValue(ref _loadError, value);

            }
        }
        string? _errorMessage;
        public string? ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                SetValue(ref _errorMessage, value);

            }
        }

        public event EventHandler LoadCompleted;

        /// <summary>
        /// Handler exceptions are swallowed, so a throwing subscriber does not reach Load's catch
        /// and set LoadError.
        /// </summary>
        protected void OnLoadCompleted()
        {
            try
            {
                LoadCompleted?.Invoke(this, EventArgs.Empty);
            }
            catch
            {

            }
        }
        public void Load()
        {
            IsLoading = true;
            // Everything inside runs on a thread-pool thread, including LoadCore, the
            // LoadCompleted handlers and these property changes. Subscribers that touch UI
            // elements have to dispatch to the UI thread themselves.
            Task.Run(async () =>
            {
                try
                {
                    // Random.Next excludes its upper bound, so the delay is 500 to 887 ms.
                    await Task.Delay(new Random().Next(500, 888));
                    if (LoadCore())
                    {
                        OnLoadCompleted();
                    }
                }
                catch (Exception ex)
                {
                    this.LoadError = true;
                    this.ErrorMessage = CUI.GetLang("L_Msg_CannotOpenFile");
                }
                this.IsLoading = false;
            });
        }
        /// <summary>
        /// Unlike Load, Unload runs UnloadCore synchronously on the caller's thread.
        /// </summary>
        public void Unload()
        {
            UnloadCore();
        }
        protected virtual bool LoadCore()
        {
            return false;
        }

        protected virtual void UnloadCore()
        {
        
        }

        public virtual System.Windows.Media.Imaging.BitmapSource GetPreviewImage()
        {
            return null;
        }

        public virtual void OnShortcutsKeyDown(ShortcutsKeyDownArgs e)
        {

        }

        #region 文件操作
        public ICommand SaveCommand => EnsureCommand(PrivateSave);
        public ICommand SaveAsCommand => EnsureCommand(SaveAs);
        /// <summary>
        /// Reports success whenever Save returns without throwing, whatever bool Save returns.
        /// </summary>
        private void PrivateSave()
        {
            try
            {
                Save();
                AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-保存","成功");
            }
            catch (Exception e)
            {
                AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-保存","失败");
                AnalysisReportHelper.Report_Exception(e, "");
            }
        }

        public virtual bool Save()
        {
            return true;
        }
        /// <summary>
        /// The base version only reports the click.
        /// </summary>
        public virtual void SaveAs()
        {
            try
            {
                AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-另存为","成功");
            }
            catch (Exception e)
            {
                AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-另存为","失败");
                AnalysisReportHelper.Report_Exception(e, "");
            }
        }
        
        public ICommand PrintCommand => EnsureCommand(Print);
        public virtual void Print()
        {
            
        }
        #endregion

        #region 撤销和重做

        bool _hasContentChanged;
        public bool HasContentChanged
        {
            get
            {
                return _hasContentChanged;
            }
            set
            {
                SetValue(ref _hasContentChanged, value);
            }
        }
        bool _canUndo;
        public virtual bool CanUndo
        {
            get
            {
                return _canUndo;
            }
            set
            {
                // Setting CanUndo also sets HasContentChanged to the same value, so the change
                // flag clears once nothing is left to undo.
                SetValue(ref _canUndo, value);
                HasContentChanged = value;
            }
        }

        bool _canRedo;
        public virtual bool CanRedo
        {
            get
            {
                return _canRedo;
            }
            set
            {
                SetValue(ref _canRedo, value);
            }
        }

        public ICommand UndoCommand => EnsureCommand(Undo);
        public ICommand RedoCommand=> EnsureCommand(Redo);

        /// <summary>
        /// The base Undo and Redo only send a usage report; they change neither CanUndo nor
        /// CanRedo.
        /// </summary>
        public virtual void Undo()
        {
            AnalysisReportHelper.ReportReadingEditor_ButtonClick("撤销", "成功");
        }
        public virtual void Redo()
        {
            AnalysisReportHelper.ReportReadingEditor_ButtonClick("重做", "成功");
        }

        #endregion
        /// <summary>
        /// Ribbon控制
        /// </summary>
        public RibbonControlDataContext RibbonControlDataContext { get; } = new RibbonControlDataContext();
    }
}
