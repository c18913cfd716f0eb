/*
 * Holds the output options for turning images into PDF: page size, orientation and margins. Each
 * option is a dictionary from localized label to enum value, plus the pair the user picked, and
 * there is also a flag for merging everything into one PDF. Each setter stores its value and
 * raises change notification. Only the size selection has a side effect: it switches IsEnabled off
 * for original size and on for any other size.
 */
using SoltaRel.Extensions.Enums;
using LantanexUI;
using GalaSoft.MvvmLight;
using TorlaVex.AccountPay;
using TorlaVex.AnalysisReport;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System.Collections.Generic;
using System.Windows;

namespace SoltaRel.Extensions.ViewModels
{
    public class Image2FileSettingVM : ViewModelBase
    {
        /// <summary>
        /// Keys are localized labels. Dictionary.Add throws ArgumentException if two labels of one
        /// option resolve to the same text.
        /// </summary>
        Dictionary<string, PDFSizeEnum> _sizeEnumSettings = new Dictionary<string, PDFSizeEnum>();
        public Dictionary<string, PDFSizeEnum> PDFSizeEnumSettings
        {
            get => _sizeEnumSettings;
            set
            {
                _sizeEnumSettings = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This starts as a default pair with a null key. Because the setter has not run yet,
        /// IsEnabled keeps its initial false until a size is picked.
        /// </summary>
        KeyValuePair<string, PDFSizeEnum> _selectPDFSizeEnumSettings = new KeyValuePair<string, PDFSizeEnum>();
        public KeyValuePair<string, PDFSizeEnum> SelectPDFSizeEnumSettings
        {
            get => _selectPDFSizeEnumSettings;
            set
            {
                _selectPDFSizeEnumSettings = value;
                RaisePropertyChanged();

                // IsEnabled is false exactly when original size is chosen. Picking A4 or A3 sets
                // it true.
                if(value.Value == PDFSizeEnum.OriginalSize)
                {
                    IsEnabled = false;
                }
                else
                {
                    IsEnabled = true;
                }
            }
        }


        Dictionary<string, PDFDirectionEnum> _directionSettings = new Dictionary<string, PDFDirectionEnum>();
        public Dictionary<string, PDFDirectionEnum> PDFDirectionSettings
        {
            get => _directionSettings;
            set
            {
                _directionSettings = value;
                RaisePropertyChanged();
            }
        }
        KeyValuePair<string, PDFDirectionEnum> _selectPDFDirectionSettings = new KeyValuePair<string, PDFDirectionEnum>();
        public KeyValuePair<string, PDFDirectionEnum> SelectPDFDirectionSettings
        {
            get => _selectPDFDirectionSettings;
            set
            {
                _selectPDFDirectionSettings = value;
                RaisePropertyChanged();
            }
        }

        Dictionary<string, PDFMarginsEnum> _marginsSettings = new Dictionary<string, PDFMarginsEnum>();
        public Dictionary<string, PDFMarginsEnum> PDFMarginsSettings
        {
            get => _marginsSettings;
            set
            {
                _marginsSettings = value;
                RaisePropertyChanged();
            }
        }
        KeyValuePair<string, PDFMarginsEnum> _selectPDFMarginsSettings = new KeyValuePair<string, PDFMarginsEnum>();
        public KeyValuePair<string, PDFMarginsEnum> SelectPDFMarginsSettings
        {
            get => _selectPDFMarginsSettings;
            set
            {
                _selectPDFMarginsSettings = value;
                RaisePropertyChanged();
            }
        }

        bool _isMergeOnePdf = false;
        public bool IsMergeOnePdf
        {
            get => _isMergeOnePdf;
            set
            {
                _isMergeOnePdf = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// In the code shown, only the size selection setter changes this flag after construction.
        /// </summary>
        bool _isEnabled = false;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged();
            }
        }

        public Image2FileSettingVM()
        {
            Init();
        }

        /// <summary>
        /// The constructor already calls Init, and Init adds rather than replaces entries. Calling
        /// it again on the same instance makes Add throw on the duplicate labels.
        /// </summary>
        public void Init()
        {
            PDFSizeEnumSettings.Add(CUI.GetLang("L_PdfOutput_OriginalSize"), PDFSizeEnum.OriginalSize);
            PDFSizeEnumSettings.Add(CUI.GetLang("L_PdfOutput_A4"), PDFSizeEnum.A4);
            PDFSizeEnumSettings.Add(CUI.GetLang("L_PdfOutput_A3"), PDFSizeEnum.A3);

            PDFDirectionSettings.Add(CUI.GetLang("L_PdfOutput_Transverse"), PDFDirectionEnum.Transverse);
            PDFDirectionSettings.Add(CUI.GetLang("L_PdfOutput_Portrait"), PDFDirectionEnum.Portrait);

            PDFMarginsSettings.Add(CUI.GetLang("L_PdfOutput_NoMargins"), PDFMarginsEnum.NoMargins);
            PDFMarginsSettings.Add(CUI.GetLang("L_PdfOutput_NarrowMargin"), PDFMarginsEnum.NarrowMargin);
            PDFMarginsSettings.Add(CUI.GetLang("L_PdfOutput_WideMargin"), PDFMarginsEnum.WideMargin);
        }
    }
}
