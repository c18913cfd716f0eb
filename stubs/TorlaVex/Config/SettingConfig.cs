// Stand-in for the TorlaVex SDK's SettingConfig: user settings persisted in the AppData settings file.
namespace TorlaVex.Config
{
    public static class SettingConfig
    {
        public static string CajToken
        {
            get => SettingsStore.Get("CajToken", string.Empty);
            set => SettingsStore.Set("CajToken", value);
        }

        public static string CajTokenCreatTime
        {
            get => SettingsStore.Get("CajTokenCreatTime", string.Empty);
            set => SettingsStore.Set("CajTokenCreatTime", value);
        }

        public static int ConvertTimes
        {
            get => SettingsStore.Get("ConvertTimes", 0);
            set => SettingsStore.Set("ConvertTimes", value);
        }

        public static int OpenCajTimes
        {
            get => SettingsStore.Get("OpenCajTimes", 0);
            set => SettingsStore.Set("OpenCajTimes", value);
        }

        public static int OpenOfdTimes
        {
            get => SettingsStore.Get("OpenOfdTimes", 0);
            set => SettingsStore.Set("OpenOfdTimes", value);
        }

        public static bool FileAssociationNoRemind
        {
            get => SettingsStore.Get("FileAssociationNoRemind", false);
            set => SettingsStore.Set("FileAssociationNoRemind", value);
        }

        public static bool FileAssociationPopupNoRemind
        {
            get => SettingsStore.Get("FileAssociationPopupNoRemind", false);
            set => SettingsStore.Set("FileAssociationPopupNoRemind", value);
        }

        public static bool SetCajReaderAsDefault
        {
            get => SettingsStore.Get("SetCajReaderAsDefault", false);
            set => SettingsStore.Set("SetCajReaderAsDefault", value);
        }

        public static bool SetCajAssociation
        {
            get => SettingsStore.Get("SetCajAssociation", false);
            set => SettingsStore.Set("SetCajAssociation", value);
        }

        public static bool SetPdfAssociation
        {
            get => SettingsStore.Get("SetPdfAssociation", false);
            set => SettingsStore.Set("SetPdfAssociation", value);
        }

        public static bool SetOfdAssociation
        {
            get => SettingsStore.Get("SetOfdAssociation", false);
            set => SettingsStore.Set("SetOfdAssociation", value);
        }
    }
}
