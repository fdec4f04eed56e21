/*
 * Rules for the ST transaction set header, holding three element specs.
 */
namespace X12
{
    public class TSHeader : SegmentRules
    {
        public TSHeader() : base("ST",
            "ID-143,3/3",
            "AN,4/9",
            "AN,1/35")
        { }
    }
}
