/*
 * Transaction set envelope built on the ST header and SE trailer rules; its body is the Entry
 * list, returned in insertion order.
 */
using System.Collections.Generic;

namespace X12
{
    public class TransactionSet : Envelop
    {
        public List<ISegment> Entry = new List<ISegment>();
        public  TransactionSet() 
        {
            Header = new Segment<TSHeader>();
            Trailer = new Segment<TSTrailer>();
        }
        public override ISegment[] Segments()
        {
            return Entry.ToArray();
        }
    }
}
