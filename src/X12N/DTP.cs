/*
 * Builds a DTP segment whose date is either one D8 day or an RD8 range of two days joined by a
 * hyphen.
 */
using System;

namespace X12N
{
    public class DTP : Segment
    {
        public enum Format
        {
            D8,
            RD8
        }

        public DTP(string code, Format format, params DateTime[] dates)
        : base("DTP")
        {
            string d = dates[0].ToString("yyyyMMdd");
            // RD8 reads a second date, so a call with that format needs at least two dates.
            if (format == Format.RD8)
                d += "-" + dates[1].ToString("yyyyMMdd");
            Set(1, code, 2, format.ToString(), 3, d);
        }
    }
}
