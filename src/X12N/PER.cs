/*
 * Builds a PER contact segment from a function code, a name and three qualifier/value pairs, in
 * the order given.
 */
namespace X12N
{
    public class PER : Segment
    {
        public PER(string Code, string name, string type1, string value1, string type2, string value2, string type3, string value3)
        : base("PER")
        {
            Set(1, Code, 2, name, 3, type1, 4, value1, 5, type2, 6, value2, 7, type3, 8, value3);
        }
    }
}
