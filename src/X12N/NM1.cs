/*
 * Builds an NM1 name segment. When Person is false, the first, middle and prefix elements are left
 * empty, but the suffix is written either way.
 */
namespace X12N
{
    public class NM1 : Segment
    {
        public NM1(string EntityCode, bool Person, string name, string firstname, string middlename, string prefix, string suffix, string IdType, string Id)
        : base("NM1")
        {
            Set(1, EntityCode, 2, Person ? "1" : "2", 3, name, 4, Person ? firstname : "", 5, Person ? middlename : "", 6, Person ? prefix : "", 7, suffix, 8, IdType, 9, Id);
        }
    }
}
