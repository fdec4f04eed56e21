/*
 * Holds a segment list that subclasses fill. Segments returns an array copy of it, and
 * TransactionSet.AddLoop appends that copy.
 */
using System.Collections.Generic;

namespace X12N
{
    public class Loop
    {
        public Segment[] Segments
        {
            get
            {
                return segments_.ToArray();
            }
        }

        protected List<Segment> segments_ = new List<Segment>();
    }
}
