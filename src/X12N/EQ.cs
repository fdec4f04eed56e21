/*
 * Builds an EQ segment from the given code, an empty second element and FAM.
 */
namespace X12N
{
    public class EQ : Segment
    {
        public EQ(string code)
        : base("EQ", 1, code, 2, "", 3, "FAM")
        {
        }
    }
}
