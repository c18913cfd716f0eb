/*
 * Backs the file-association tip with a no-remind setting and a confirm command.
 * FileAssociationNoRemind reads straight from SettingConfig. Its setter writes the private copy,
 * raises change notification, then stores the value in SettingConfig, so a change persists as soon
 * as the binding sets it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using TorlaVex.Config;

namespace SoltaRel.Extensions.ViewModels
{
    internal class FileAssociationTipViewModel : ViewModelBase
    {
        /// <summary>
        /// Copy of the setting taken when the view model is built; the property getter does not
        /// read it.
        /// </summary>
        private bool _fileAssociationNoRemind = SettingConfig.FileAssociationNoRemind;


        public FileAssociationTipViewModel()
        {
            ConfirmCommand = new RelayCommand(ConfirmFileAssociation);
        }

        /// <summary>
        /// 确定
        /// </summary>
        public RelayCommand ConfirmCommand { get; set; }

        public bool FileAssociationNoRemind
        {
            get => SettingConfig.FileAssociationNoRemind;
            set
            {
                _fileAssociationNoRemind = value;
                this.RaisePropertyChanged(nameof(FileAssociationNoRemind));
                SettingConfig.FileAssociationNoRemind = value;
            }
        }


        private void ConfirmFileAssociation()
        {

        }
    }
}
