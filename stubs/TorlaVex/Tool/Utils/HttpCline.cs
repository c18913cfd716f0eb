// Stand-in for the TorlaVex SDK's HttpCline: only the number parsing the program calls.
using System.Globalization;

namespace TorlaVex.Tool.Utils
{
    public static class HttpCline
    {
        /// <summary>
        /// Parses a decimal number such as "0.3" (invariant culture); text that is no number gives 0.
        /// </summary>
        public static float StrToFloat(object value)
        {
            if (value == null)
            {
                return 0f;
            }
            return float.TryParse(value.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : 0f;
        }
    }
}
