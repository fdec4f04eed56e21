/*
 * Rules for the IEA interchange trailer, holding two element specs.
 */
namespace X12
{
    public class InterchangeTrailer : SegmentRules
    {
        public InterchangeTrailer() : base("IEA",
            "N0,1/5",
            "N0,9/9"
            )
        { }

    }
}
