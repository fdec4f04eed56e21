/*
 * Splits raw X12 text into segments, groups them into transactions and passes each transaction's
 * inner segments to overridable hooks. The constructor reads the three delimiters from fixed
 * positions in the ISA text, keeps the first ISA and GS segments, parses the GS date and collects
 * each ST-through-SE run as a Transaction. Parse must be called afterwards. It runs Start once,
 * then calls ProcessSegment for each segment between ST and SE in file order, so a subclass builds
 * its results in those two overrides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace X12N
{
    public class X12Parser
    {
        protected char SegmentTerminator = '~';
        protected char ElementSeparator = '*';
        protected char SubElementSeparator = '^';

        public Segment ISA = null;
        public Segment GS = null;
        public DateTime GSDate;

        public X12Parser(String text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                text = text.Trim();

                // Offsets count from the start of the trimmed text: element separator at 3,
                // sub-element separator at 104, segment terminator at 105, so text shorter than
                // 106 characters throws.
                SegmentTerminator = text[105];
                ElementSeparator = text[3];
                SubElementSeparator = text[104];

                // Trimming strips line breaks between segments; a final terminator leaves an empty
                // piece that becomes a segment with an empty tag.
                var segm = text.Split(SegmentTerminator);
                var all = segm.Select(l => new Segment(l.Trim().Split(ElementSeparator))).ToList();

                ISA = all.FirstOrDefault(s => s.Tag == "ISA");
                GS = all.FirstOrDefault(s => s.Tag == "GS");
                // Throws when no GS segment exists or its fourth element is not eight digits in
                // year-month-day order.
                GSDate = DateTime.ParseExact(GS.Elements[3], "yyyyMMdd", null);
                Transactions = new List<Transaction>();

                // Segments before the first ST, between an SE and the next ST, or after the last
                // SE are skipped, so envelope segments never reach a Transaction.
                Transaction transaction = null;
                foreach (Segment segment in all)
                {
                    // A new ST starts a fresh transaction, and an earlier one left without an SE
                    // is dropped.
                    if (segment.Tag == "ST")
                    {
                        transaction = new Transaction();
                        transaction.Segments = new List<Segment>() { segment };
                    }
                    else if (segment.Tag == "SE")
                    {
                        transaction.Segments.Add(segment);
                        Transactions.Add(transaction);
                        transaction = null;
                    }
                    else if (transaction != null)
                    {
                        transaction.Segments.Add(segment);
                    }
                }
            }
        }

        /// <summary>
        /// The list starts with the ST segment, so Type returns ST's first element, e.g. "271" for
        /// "ST*271*0001".
        /// </summary>
        public class Transaction
        {
            private List<Segment> segments_;
            public List<Segment> Segments
            {
                get { return segments_; }
                set { segments_ = value; }
            }

            public String Type
            {
                get
                {
                    return Segments.First().Get(0);
                }
            }
        }

        public List<Transaction> Transactions
        { get; set; }

        public class Segment
        {
            /// <summary>
            /// Returns null for non-DTP segments. Otherwise splits the third element on "-", so
            /// "20200101-20201231" yields two dates; a malformed date throws.
            /// </summary>
            public DateTime?[] GetDTP
            {
                get
                {
                    if (Tag != "DTP")
                        return null;

                    var option = Get(2).Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                    return option.Select(v => (DateTime?)DateTime.ParseExact(v, "yyyyMMdd", null)).ToArray();
                }
            }
            public String Tag = null;
            public String[] Elements = new String[] { };     
            /// <summary>
            /// Only values after the tag go into Elements, so "NM1*IL*1" gives Tag "NM1" and
            /// Elements ["IL", "1"], and Get(0) is "IL".
            /// </summary>
            public Segment(String[] values)
            {
                Tag = values[0].ToUpper();
                Elements = new List<String>(values).GetRange(1, values.Length - 1).ToArray();
            }
            public float GetFloat(int index)
            {
                // Reads a period decimal and rounds to two decimals; empty or non-numeric text
                // throws.
                return (float)Math.Round(Convert.ToSingle(Get(index), CultureInfo.InvariantCulture), 2);
            }
            /// <summary>
            /// An index past the end returns an empty string instead of throwing, so missing
            /// trailing elements read as empty.
            /// </summary>
            public String Get(int index)
            {
                return (index < Elements.Length) ? Elements[index] : String.Empty;
            }
        }

        /// <summary>
        /// 処理規定部
        /// </summary>
        public virtual void Start() { }
        /// <summary>
        /// Needs Transactions filled by the constructor; every segment other than ST and SE reaches
        /// ProcessSegment with its transaction.
        /// </summary>
        public void Parse()
        {
            Start();
            foreach (Transaction t in Transactions)
            {
                foreach (Segment s in t.Segments)
                {
                    if (s.Tag == "ST" || s.Tag == "SE") continue;
                    ProcessSegment(t, s);
                }
            }
        }
        public virtual void ProcessSegment(Transaction t, Segment s) { }
    }
}
