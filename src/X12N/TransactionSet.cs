/*
 * Models an ST/SE transaction set that collects body segments in order, added one at a time or
 * copied from a loop. Header and Trailer are rebuilt on each read from the type, control number
 * and version. Because of that, the trailer always reflects the current segment count.
 */
using System;
using System.Collections.Generic;

namespace X12N
{
    public class TransactionSet : Envelop
    {
        public string DocumentType; // 3
        public Int32 TransactionControlNumber; // 4, 9

        private string x12FullVersion_;

        public TransactionSet(string documentType, Int32 transactionControlNumber)
        {
            DocumentType = documentType;
            TransactionControlNumber = transactionControlNumber;
        }

        private List<Segment> segments_ = new List<Segment>();

        public void AddSegment(Segment segment)
        {
            segments_.Add(segment);
        }

        public void AddLoop(Loop loop)
        {
            segments_.AddRange(loop.Segments);
        }

        public override Segment Header
        {
            get
            {
                var r = new Segment("ST");
                r.Set(1, DocumentType);
                // A control number of 7 is written as 0007, and the same form goes into SE02.
                r.Set(2, TransactionControlNumber.ToString().PadLeft(4, '0'));
                r.Set(3, X12FullVersion);
                return r;
            }
        }

        public override Segment Trailer
        {
            get
            {
                var r = new Segment("SE");
                // Three body segments give SE01 = 5.
                r.Set(1, (segments_.Count + 2).ToString()); // header and trailer are included
                r.Set(2, TransactionControlNumber.ToString().PadLeft(4, '0'));
                return r;
            }
        }

        public override Segment[] Segments
        {
            get
            {
                return segments_.ToArray();
            }
        }

        public string X12FullVersion
        {
            get { return x12FullVersion_; }
            set { x12FullVersion_ = value; }
        }
    }
}
