/*
 * Exposes four switches, for the default CAJ reader and the CAJ, OFD and PDF file associations.
 * Each switch is read from SettingConfig when the view model is created and written back to it on
 * every set.
 */
using LantanexUI;
using GalaSoft.MvvmLight;
using TorlaVex.Config;

namespace SoltaRel.Extensions.ViewModels
{
    public class SettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Field initializers read SettingConfig only once, at construction, so changes made to it
        /// elsewhere afterwards do not show here.
        /// </summary>
        bool _setCajReaderAsDefault = SettingConfig.SetCajReaderAsDefault;
        public bool SetCajReaderAsDefault
        {
            get => _setCajReaderAsDefault;
            set
            {
                _setCajReaderAsDefault = value;
                RaisePropertyChanged();

                //设置到系统配置中
                SettingConfig.SetCajReaderAsDefault = value;
            }
        }

        bool _setCajAssociation = SettingConfig.SetCajAssociation;
        public bool SetCajAssociation
        {
            get => _setCajAssociation;
            set
            {
                _setCajAssociation = value;
                RaisePropertyChanged();
                // Like the other switches, this writes through to SettingConfig right after
                // notifying the view.
                SettingConfig.SetCajAssociation = value;
            }
        }

        bool _setOfdAssociation = SettingConfig.SetOfdAssociation;
        public bool SetOfdAssociation
        {
            get => _setOfdAssociation;
            set
            {
                _setOfdAssociation = value;
                RaisePropertyChanged();
                SettingConfig.SetOfdAssociation = value;
            }
        }

        bool _setPdfAssociation = SettingConfig.SetPdfAssociation;
        public bool SetPdfAssociation
        {
            get => _setPdfAssociation;
            set
            {
                _setPdfAssociation = value;
                RaisePropertyChanged();
                SettingConfig.SetPdfAssociation = value;
            }
        }
    }
}
