/*
 * Rules for the SE transaction set trailer, holding two element specs.
 */
namespace X12
{
    public class TSTrailer : SegmentRules
    {
        public TSTrailer() : base("SE",
            "N0,1/10",
            "AN,4/9")
        { }
 
    }
}
