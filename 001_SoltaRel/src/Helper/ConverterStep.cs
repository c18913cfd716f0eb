/*
 * Joins a conversion type's text with a step suffix: "2" gives _start, "3" gives _finish, and any
 * other string gives _select.
 */
using TorlaVex.Tool.Enums;

namespace SoltaRel.Helper
{
    public class ConverterStep
    {
        public static string TransStepName(ConvertType showConverType, string stepStr)
        {
            string name = "_select";
            // A null stepStr throws here.
            if (stepStr.Equals("2"))
            {
                name = "_start";
            }
            else if (stepStr.Equals("3"))
            {
                name = "_finish";
            }

            name = $"{showConverType}{name}";
            return name;
        }
    }
}
