/*
 * Rules for the GS group header: eight element specs, each giving a type plus minimum and maximum
 * lengths.
 */
namespace X12
{
    public class GroupHeader : SegmentRules
    {
        public GroupHeader() : base("GS",
            "ID-479,2/2",
            "AN,2/15",
            "AN,2/15",
            "DT,8/8", 
            "TM,4/4", 
            "N0,1/9",
            "ID-455,1/2",
            "AN,1/12"
            )
        { }
    }
}
