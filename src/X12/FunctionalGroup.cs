/*
 * Functional group envelope built on the GS header and GE trailer rules. Segments() flattens the
 * transaction sets in list order, giving each one's header, body segments and trailer in turn, so
 * Envelop.asText writes every set in one pass.
 */
using System.Collections.Generic;

namespace X12
{
    public class FunctionalGroup : Envelop
    {
        public List<TransactionSet> Documents = new List<TransactionSet>();
        public FunctionalGroup() 
        {
            Header = new Segment<GroupHeader>();
            Trailer = new Segment<GroupTrailer>();
        }
        public override ISegment[] Segments()
        {
            List<ISegment> segments = new List<ISegment>();
            foreach (TransactionSet s in Documents)
            {
                segments.Add(s.Header);
                segments.AddRange(s.Segments());
                segments.Add(s.Trailer);
            }
            return segments.ToArray();
        }
    }
}
