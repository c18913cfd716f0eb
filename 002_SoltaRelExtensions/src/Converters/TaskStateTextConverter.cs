/*
 * Value converter that turns a task state into localized status text, fetched by resource key
 * through CUI.GetLang.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using TorlaVex.Tool.Utils;
using SoltaRel.Extensions.Enums;
using LantanexUI;

namespace SoltaRel.Extensions.Converters
{
    public class TaskStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This cast unboxes the value, so the value must be a boxed TaskState, and null throws
            // NullReferenceException.
            switch ( (TaskState)value )
            {
                case TaskState.Executing:
                    return CUI.GetLang("ConvertSucceed");
                case TaskState.ExecuteSucceed:
                    return CUI.GetLang("ConvertSucceed");      
                case TaskState.ExecuteFailed:
                    return CUI.GetLang("ConvertFail");  
                case TaskState.Loaded:
                    return CUI.GetLang("LoadSucceed");   
                // Any state without its own case gets the same text as ExecuteFailed.
                default:
                    return CUI.GetLang("ConvertFail");  
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only, so any attempt to convert back throws.
            throw new NotSupportedException("ConvertBack is not supported.");
        }
    }
}
