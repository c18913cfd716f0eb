/*
 * Supplies the option lists for converting files to images: clarity levels and how several images
 * are merged. Each list is a dictionary from a localized label to an enum value, with a selected
 * pair that views can bind to. The constructor calls Init to fill both lists, and each setter
 * raises PropertyChanged.
 */
using SoltaRel.Extensions.Enums;
using LantanexUI;
using System.Collections.Generic;
using System.Windows;

namespace SoltaRel.Extensions.ViewModels
{
    public class File2ImageSettingViewModel : GalaSoft.MvvmLight.ViewModelBase {
        public Dictionary<string, ClarityType> ClarityTypeSettings { get => _clarityTypeSettings; set { _clarityTypeSettings = value; RaisePropertyChanged(nameof(ClarityTypeSettings)); } }
        /// <summary>
        /// Starts as default(KeyValuePair), with a null key and the enum's zero value, until a view
        /// or caller assigns a pair.
        /// </summary>
        public KeyValuePair<string, ClarityType> SelectClarityTypeSettings { get => _selectClarityTypeSettings; set { _selectClarityTypeSettings = value; RaisePropertyChanged(nameof(SelectClarityTypeSettings)); } }

        public Dictionary<string, ImageMergeOrientationEnum> ImageMergeOrientationSettings { get => _imageMergeOrientationSettings; set { _imageMergeOrientationSettings = value; RaisePropertyChanged(nameof(ImageMergeOrientationSettings)); } }
        public KeyValuePair<string, ImageMergeOrientationEnum> SelectMergeOrientationSettings { get => _selectMergeOrientationSettings; set { _selectMergeOrientationSettings = value; RaisePropertyChanged(nameof(SelectMergeOrientationSettings)); } }


        /// <summary>
        /// Initialized inline so the dictionary exists before the constructor's Init call adds
        /// entries.
        /// </summary>
        Dictionary<string, ClarityType> _clarityTypeSettings = new Dictionary<string, ClarityType>();
        KeyValuePair<string, ClarityType> _selectClarityTypeSettings;



        Dictionary<string, ImageMergeOrientationEnum> _imageMergeOrientationSettings = new Dictionary<string, ImageMergeOrientationEnum>();
        KeyValuePair<string, ImageMergeOrientationEnum> _selectMergeOrientationSettings;
        public File2ImageSettingViewModel() {
            Init();
        }

        /// <summary>
        /// Calling Init again after construction throws ArgumentException on the first duplicate
        /// label, since Dictionary.Add refuses existing keys; entries added this way raise no
        /// change notification.
        /// </summary>
        public void Init() {
            ImageMergeOrientationSettings.Add(CUI.GetLang("L_ImageMerge_None"), ImageMergeOrientationEnum.None);
            ImageMergeOrientationSettings.Add(CUI.GetLang("L_ImageMerge_Horizontal"), ImageMergeOrientationEnum.Horizontal);
            ImageMergeOrientationSettings.Add(CUI.GetLang("L_ImageMerge_Vertical"), ImageMergeOrientationEnum.Vertical);

            ClarityTypeSettings.Add(CUI.GetLang("L_ClarityType_HD"), ClarityType.HD);
            ClarityTypeSettings.Add(CUI.GetLang("L_ClarityType_SD"), ClarityType.SD);
            ClarityTypeSettings.Add(CUI.GetLang("L_ClarityType_Ultra"), ClarityType.Ultra);
        }
    }
}
