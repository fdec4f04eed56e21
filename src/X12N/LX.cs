/*
 * Builds an LX segment that carries the given line number as text.
 */
using System;

namespace X12N
{
    public class LX : Segment
    {
        public LX(Int32 index)
        : base("LX", 1, index.ToString())
        {
        }
    }

}
