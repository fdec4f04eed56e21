/*
 * Rules for the GE group trailer segment, holding two element specs.
 */
namespace X12
{
    public class GroupTrailer : SegmentRules
    {
        public GroupTrailer() : base("GE",
            "N0,1/6",
            "N0,1/9")
        { }
    }
}
