/*
 * Holds the option lists for Excel-to-PDF export settings as dictionaries that map a localized
 * display label to a value, plus one selected label-value pair per list. The constructor calls
 * Init once to fill the lists, and every property setter raises a change notification for data
 * binding.
 */
using SoltaRel.Extensions.Enums;
using LantanexUI;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Windows;

namespace SoltaRel.Extensions.ViewModels
{
    public class Excel2PdfSettingsViewmodel : ViewModelBase {
        public Dictionary<string,ExcelUserPrintAreaEnum> PrintingAreaSettings { get=>_printingAreaSettings; set { _printingAreaSettings = value;RaisePropertyChanged(nameof(PrintingAreaSettings)); }}
        /// <summary>
        /// Until assigned, this is default(KeyValuePair): a null key and the enum's zero value, so
        /// no option counts as selected.
        /// </summary>
        public KeyValuePair<string,ExcelUserPrintAreaEnum> SelectPrintingAreaSettings { get=>_selectPrintingAreaSettings; set { _selectPrintingAreaSettings = value; RaisePropertyChanged(nameof(SelectPrintingAreaSettings)); }}
        
        public Dictionary<string, bool> CenteredSettings { get => _centeredSettings; set { _centeredSettings = value; RaisePropertyChanged(nameof(CenteredSettings)); } }
        public KeyValuePair<string, bool> SelectCenteredSettings { get => _selectCenteredSettings; set { _selectCenteredSettings = value; RaisePropertyChanged(nameof(SelectCenteredSettings)); } }

        public Dictionary<string, bool> DisplayGridLinesSettings { get => _displayGridLinesSettingss; set { _displayGridLinesSettingss = value; RaisePropertyChanged(nameof(DisplayGridLinesSettings)); } }
        public KeyValuePair<string, bool> SelectDisplayGridLinesSettings { get => _selectDisplayGridLinesSettings; set { _selectDisplayGridLinesSettings = value; RaisePropertyChanged(nameof(SelectDisplayGridLinesSettings)); } }



        /// <summary>
        /// Initialized inline because field initializers run before the constructor body, so the
        /// dictionary exists when Init adds to it.
        /// </summary>
        Dictionary<string, ExcelUserPrintAreaEnum> _printingAreaSettings = new Dictionary<string, ExcelUserPrintAreaEnum>();

        KeyValuePair<string, ExcelUserPrintAreaEnum> _selectPrintingAreaSettings;


        Dictionary<string, bool> _centeredSettings = new Dictionary<string, bool>();
        KeyValuePair<string, bool> _selectCenteredSettings;

        Dictionary<string, bool> _displayGridLinesSettingss = new Dictionary<string, bool>();
        KeyValuePair<string, bool> _selectDisplayGridLinesSettings;

        public Excel2PdfSettingsViewmodel(){
            Init();
        }

        /// <summary>
        /// Public, but a second call throws ArgumentException, because Dictionary.Add rejects keys
        /// already present; the same happens if two language lookups return identical text.
        /// </summary>
        public void Init() {
            // Add changes the dictionary in place without raising PropertyChanged, so only
            // assigning a new dictionary through the setter notifies bound views.
            PrintingAreaSettings.Add(CUI.GetLang("L_PrintingArea_NotUsed"), ExcelUserPrintAreaEnum.NotUsed);
            PrintingAreaSettings.Add(CUI.GetLang("L_PrintingArea_Used"), ExcelUserPrintAreaEnum.Used);
            PrintingAreaSettings.Add(CUI.GetLang("L_PrintingArea_NotUsedButWithContent"), ExcelUserPrintAreaEnum.NotUsedButWithContent);

            CenteredSettings.Add(CUI.GetLang("L_Centered_true"), true);
            CenteredSettings.Add(CUI.GetLang("L_Centered_false"), false);

            DisplayGridLinesSettings.Add(CUI.GetLang("L_DisplayGridLines_false"), false);
            DisplayGridLinesSettings.Add(CUI.GetLang("L_DisplayGridLines_true"), true);
        }
    }
}
