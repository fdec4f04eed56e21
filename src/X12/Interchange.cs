/*
 * Interchange envelope built on the ISA header and IEA trailer rules. Segments() flattens each
 * functional group in list order, and each group's own Segments() expands its transaction sets, so
 * the whole nested tree comes out as one array.
 */
using System.Collections.Generic;

namespace X12
{
    public class Interchange : Envelop
    {
        public List<FunctionalGroup> Groups = new List<FunctionalGroup>();
        public Interchange()
        {
            Header = new Segment<InterchangeHeader>();
            Trailer = new Segment<InterchangeTrailer>();
        }
        public override ISegment[] Segments()
        {
            List<ISegment> segments = new List<ISegment>();
            foreach (FunctionalGroup s in Groups)
            {
                segments.Add(s.Header);
                segments.AddRange(s.Segments());
                segments.Add(s.Trailer);
            }
            return segments.ToArray();
        }
    }
}
