/*
 * Builds an SV1 service line. The qualifier, the procedure code and any modifiers form one
 * composite, which is followed by the amount, the UN unit basis, the unit count, the place of
 * service and the diagnosis pointers.
 */
using System;
using System.Globalization;

namespace X12N
{
    public class SV1 : Segment
    {
        public SV1(char subelementSeparator, string serviceQualifier, string procCode, Int32 units, string modifiers, float amount, string placeOfServices = "99", string diagnosisPointers = "1")
        : base("SV1")
        {
            string pc = serviceQualifier + subelementSeparator + procCode;
            // Modifiers may be split by commas, spaces or semicolons: "25, 59" with qualifier HC,
            // code 99213 and separator ':' gives HC:99213:25:59.
            var mods = modifiers.Trim().Split(new char[] { ',', ' ', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (mods.Length > 0)
                pc += subelementSeparator + String.Join(subelementSeparator + "", mods);
            // The amount is written with a period decimal, whatever the current culture.
            Set(1, pc, 2, amount.ToString(CultureInfo.InvariantCulture), 3, "UN", 4, units.ToString(), 5, placeOfServices, 7, diagnosisPointers);
        }
    }

}
