/*
 * Models the outer ISA/IEA envelope that owns the functional groups. AddGroup copies the
 * interchange's sender and receiver into a new group and numbers it by its position, so those IDs
 * must be set first. Header rebuilds the fixed-width ISA fields on each read, padding the IDs to
 * 15 characters and the control number to 9 digits. Trailer counts the groups and repeats that
 * control number. Segments lays out each group's GS, contents and GE in order.
 */
using System;
using System.Collections.Generic;

namespace X12N
{
    public class Interchange : Envelop
    {
        // contains multiple functional groups

        public string SenderID; // 15
        public string ReceiverID; // 15
        /// <summary>
        /// Written as both ISA13 and IEA02, left-padded with zeros to nine digits.
        /// </summary>
        public long ControlNumber;

        protected List<FunctionalGroup> groups_ = new List<FunctionalGroup>();

        /// <summary>
        /// Taken when the object is created, not when the text is produced; the same holds for
        /// Time.
        /// </summary>
        public DateTime Date = DateTime.Today;
        public TimeSpan Time = DateTime.Now.TimeOfDay;
        public Boolean Production = false;
        public string X12Version = "00501";
        public char RepetitionSeparator = '^';
        public bool AcknowledgmentRequested = true;
        /// <summary>
        /// Written into ISA16.
        /// </summary>
        public char SubelementSeparator = ':'; // as a composite element delimiter

        public FunctionalGroup AddGroup(string documentCode, string version)
        {
            var fg = new FunctionalGroup();
            fg.X12FullVersion = version;
            fg.SenderID = SenderID;
            fg.ReceiverID = ReceiverID;
            // The first group gets 1, the second 2, and so on.
            fg.GroupControlNumber = groups_.Count + 1;
            fg.DocumentCode = documentCode;
            groups_.Add(fg);
            return fg;
        }

        public override Segment[] Segments
        {
            get
            {
                List<Segment> result = new List<Segment>();
                foreach (var g in groups_)
                {
                    result.Add(g.Header);
                    result.AddRange(g.Segments);
                    result.Add(g.Trailer);
                }
                return result.ToArray();
            }
        }

        public override Segment Header
        {
            get
            {
                var r = new Segment("ISA");
                // Sets the four qualifier elements at the odd positions in one call.
                r.Set(1, "00", 3, "00", 5, "ZZ", 7, "ZZ");
                // ISA02 and ISA04 stay ten spaces wide, because Set only trims trailing elements
                // that are empty strings.
                r.Set(2, new String(' ', 10));
                r.Set(4, new String(' ', 10));
                // A longer ID is not cut to 15 characters, and a null SenderID throws here.
                r.Set(6, SenderID.PadRight(15, ' '));
                r.Set(8, ReceiverID.PadRight(15, ' '));
                // Uses a two-digit year, unlike the eight-digit date in GS.
                r.Set(9, Date.ToString("yyMMdd"));
                r.Set(10, Time.ToString("hhmm"));
                r.Set(11, RepetitionSeparator + "");
                r.Set(12, X12Version);
                // A counter of 42 becomes 000000042, while a number with more than nine digits is
                // written at full length.
                r.Set(13, ControlNumber.ToString().PadLeft(9, '0'));
                r.Set(14, AcknowledgmentRequested ? "1" : "0");
                r.Set(15, Production ? "P" : "T");
                r.Set(16, SubelementSeparator + "");
                return r;
            }
        }

        public override Segment Trailer
        {
            get
            {
                var r = new Segment("IEA");
                r.Set(1, groups_.Count.ToString());
                // Uses the same padding as ISA13, so the two values match.
                r.Set(2, ControlNumber.ToString().PadLeft(9, '0'));
                return r;
            }
        }
    }
}
