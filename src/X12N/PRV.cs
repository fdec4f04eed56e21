/*
 * Builds a PRV segment with the BI and PXC qualifiers and the taxonomy code.
 */
namespace X12N
{
    public class PRV : Segment
    {
        public PRV(string taxonomyCode)
        : base("PRV", 1, "BI", 2, "PXC", 3, taxonomyCode)
        {
        }
    }

}
