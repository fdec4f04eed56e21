/*
 * Rules for the ISA interchange header: sixteen element specs, each with minimum length equal to
 * maximum. A third part, as with "00" or "ZZ", becomes that element's default value.
 */
namespace X12
{
    public class InterchangeHeader : SegmentRules
    {
        public InterchangeHeader() : base("ISA",
            "ID-101,2/2,00",
            "AN,10/10",
            "ID-103,2/2,00",
            "AN,10/10",
            "ID-105,2/2,ZZ",
            "AN,15/15",
            "ID-105,2/2,ZZ",
            "AN,15/15",
            "DT,6/6",
            "TM,4/4",
            "ID-110,1/1",
            "ID-111,5/5",
            "N0,9/9",
            "ID-113,1/1",
            "ID-114,1/1",
            "AN,1/1"
            )
        { }
    }
}
