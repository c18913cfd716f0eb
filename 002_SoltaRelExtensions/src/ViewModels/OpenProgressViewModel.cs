/*
 * Drives a timed progress value for an operation. Set_PvcValue sets ProgressValueCalc to reach 100
 * over ExpectTime seconds, starts it on the UI dispatcher and mirrors its events into
 * ExecuteProgress. Set_PvcCompleteState ends the run through Done.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LantanexUI;
using TorlaVex.Tool;
using TorlaVex.Tool.Utils;
using System;
using System.Windows;

namespace SoltaRel.Extensions.ViewModels
{

    class OpenProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// 取消命令
        /// </summary>
        public RelayCommand CancelCommand { get; set; }

        string _currentFileName;
        /// <summary>
        /// 当前文件名
        /// </summary>
        public string CurrentFileName
        {
            get => _currentFileName;
            set
            {
                _currentFileName = value;
                RaisePropertyChanged();
            }
        }

        double _executeProgress = 0;
        /// <summary>
        /// 执行进度
        /// </summary>
        public double ExecuteProgress
        {
            get => _executeProgress;
            set
            {
                _executeProgress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 预计执时间（秒）
        /// </summary>
        public double ExpectTime { get; set; } = 5;

        readonly ProgressValueCalc _pvc = new  ProgressValueCalc();

        public void Set_PvcValue()
        {
            // Detaching first means repeated calls never stack duplicate handlers on the shared
            // calculator.
            Delete_PvcValue();
            // Seconds are converted to milliseconds: the default of 5 gives 100 steps' worth of
            // progress over 5000 ms.
            _pvc.SetStepValue(100, ExpectTime * 1000);

            Application.Current.Dispatcher.Invoke(() =>
            {
                _pvc.Start();
            });

            _pvc.Completed += _pvc_Completed;
            _pvc.ProgressValueChanged += _pvc_ProgressValueChanged;
        }
        void Delete_PvcValue()
        {
            _pvc.Completed -= _pvc_Completed;
            _pvc.ProgressValueChanged -= _pvc_ProgressValueChanged;
        }

        private void _pvc_ProgressValueChanged(object sender, ProgressValueChangedEventArgs e)
        {
            ExecuteProgress = e.Value;
        }

        private void _pvc_Completed(object sender, EventArgs e)
        {
            // Completion pins the bar to 100 whatever value the last step reported.
            ExecuteProgress = 100;
        }

        /// <summary>
        /// 完成
        /// </summary>
        public void Set_PvcCompleteState()
        {
            _pvc.Done();
        }
    }
}
