/*
 * Holds enums nested in CLM and HL, which derive from the empty X12.Segment base: claim type and
 * accept codes, and hierarchy level types.
 */
namespace X12N
{
    public class CLM : X12.Segment 
    {
        public enum Type
        {
            Original = 1,
            Replacement = 7,
            Void = 8,
        }

        public enum AcceptCode
        {
            A,
            B,
            C,
        }
    }

    public class HL : X12.Segment 
    {
        public enum Types
        {
            InformationSource = 20,
            Subscriber = 22,
            Receiver = 21,
        }

    }
}
