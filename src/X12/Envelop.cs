/*
 * Renders an envelope as text: first the header, then each segment from Segments() in order, then
 * the trailer. Each piece is ended by the terminator from its own Rules. A newline follows every
 * piece except the trailer, so Header and Trailer must both be set first.
 */
using System;

namespace X12
{
    public abstract class Envelop
    {
        public ISegment Header = null;
        public ISegment Trailer = null;
        public abstract ISegment[] Segments();
        public String asText
        {
            get
            {
                String text = Header.asText + Header.Rules.SegmentTerminator + "\n";
                foreach(ISegment s in Segments()) 
                {
                    text += s.asText;
                    text += s.Rules.SegmentTerminator;
                    text += "\n";
                }
                text += Trailer.asText;
                text += Trailer.Rules.SegmentTerminator;
                return text;
            }
        }
    }
}
