/*
 * Builds an N4 segment, stripping hyphens from the ZIP, so 12345-6789 becomes 123456789.
 */
namespace X12N
{
    public class N4 : Segment
    {
        public N4(string city, string state, string zip)
        : base("N4", 1, city, 2, state, 3, zip.Replace("-", ""))
        {
        }
    }

}
