/*
 * Base for the three nesting levels, each of which supplies a header, body segments and a trailer.
 * ToText writes them in that order, ending every segment with the terminator.
 */
namespace X12N
{
    public abstract class Envelop
    {
        abstract public Segment[] Segments { get; }
        abstract public Segment Header { get; }
        abstract public Segment Trailer { get; }

        /// <summary>
        /// The trailer is also followed by the terminator, so the returned text always ends with
        /// one.
        /// </summary>
        public string ToText(char segmentTerminator, char elementSeparator)
        {
            string result = Header.ToText(elementSeparator) + segmentTerminator;
            foreach (var s in Segments)
            {
                result += s.ToText(elementSeparator);
                result += segmentTerminator;
            }
            result += Trailer.ToText(elementSeparator) + segmentTerminator;
            return result;
        }
    }
}
