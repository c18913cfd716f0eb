/*
 * Horizontal and vertical DPI pair, stored as single-precision floats.
 */
using System;


namespace SoltaRel.Extensions.Helpers
{
    public class Dpi
    {
        public Single HorizontalDpi { get; set; }
        public Single VerticalDpi { get; set; }
    }
}
