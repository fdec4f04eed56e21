/*
 * Builds a TRN segment with trace type 1, the trace number, the company identifier and the
 * reference.
 */
namespace X12N
{
    public class TRN : Segment
    {
        public TRN(string traceNumber, string CompanyIdentifier, string ReferenceId)
        : base("TRN", 1, "1", 2, traceNumber, 3, CompanyIdentifier, 4, ReferenceId)
        {
        }
    }

}
