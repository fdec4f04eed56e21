using System;

namespace X12N
{
    public class HI : Segment
    {
        public enum CodeType
        {
            ICD10,
            ICD9
        }

        /// <summary>
        /// Accepts at most 12 codes. The first code gets the principal qualifier (ABK or BK) and
        /// the rest get ABF or BF. Dots are removed, so R51.9 becomes R519.
        /// </summary>
        public HI(char subelementSeparator, CodeType type, params String[] codes)
            : base("HI")
        {
            for (int i = 0; (i < codes.Length) && (i < 12); i++)
            {
                string code = codes[i].Replace(".", "").Trim();
                string qualifier = (type == CodeType.ICD10) ? "AB" : "B";
                qualifier += (i == 0) ? "K" : "F";
                Set(i + 1, qualifier + subelementSeparator + code);
            }
        }
    }
}
