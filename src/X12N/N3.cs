/*
 * Builds an N3 segment from two address lines; an empty second line is dropped.
 */
namespace X12N
{
    public class N3 : Segment
    {
        public N3(string address1, string address2)
        : base("N3", 1, address1, 2, address2)
        {
        }
    }

}
