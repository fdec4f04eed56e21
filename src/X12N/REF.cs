/*
 * Builds a REF segment from a reference qualifier and an identifier.
 */
namespace X12N
{
    public class REF : Segment
    {
        public REF(string type, string ID)
        : base("REF", 1, type, 2, ID)
        {
        }
    }

}
