/*
 * Models a GS/GE functional group that holds transaction sets. AddTransaction numbers each new set
 * by its position and passes it the group's current version, so the version should be set before
 * sets are added. Segments flattens each set into its ST header, body and SE trailer. Interchange
 * then places that list between the group's own GS and GE.
 */
using System;
using System.Collections.Generic;

namespace X12N
{
    public class FunctionalGroup : Envelop
    {
        public string SenderID; // 15
        public string ReceiverID; // 15

        private string x12FullVersion_;

        protected List<TransactionSet> transactions_ = new List<TransactionSet>();

        public string DocumentCode = "HC";
        /// <summary>
        /// Taken when the group object is created, not when it is written out; the same holds for
        /// Time.
        /// </summary>
        public DateTime Date = DateTime.Today;
        public TimeSpan Time = DateTime.Now.TimeOfDay;
        public int GroupControlNumber = 0;
        public string ResponsibleAgencyCode = "X"; // default to "X" Accredited Standards Committee X12.

        public TransactionSet AddTransaction(Document.Types documentType)
        {
            // Control numbers start at 1 and follow insertion order: the third set added gets 3,
            // which the ST header writes as 0003.
            var ts = new TransactionSet(((int)documentType).ToString(), transactions_.Count + 1);
            // The version is copied at this moment, so a later change to the group does not reach
            // sets added earlier.
            ts.X12FullVersion = X12FullVersion;
            transactions_.Add(ts);
            return ts;
        }

        public override Segment[] Segments
        {
            get
            {
                List<Segment> result = new List<Segment>();
                foreach (var t in transactions_)
                {
                    result.Add(t.Header);
                    result.AddRange(t.Segments);
                    result.Add(t.Trailer);
                }
                return result.ToArray();
            }
        }

        public string X12FullVersion
        {
            get { return x12FullVersion_; }
            set { x12FullVersion_ = value; }
        }

        public override Segment Header
        {
            get
            {
                var r = new Segment("GS");
                r.Set(1, DocumentCode);
                r.Set(2, SenderID);
                r.Set(3, ReceiverID);
                r.Set(4, Date.ToString("yyyyMMdd"));
                // A TimeSpan of 14:05 gives 1405.
                r.Set(5, Time.ToString("hhmm"));
                r.Set(6, GroupControlNumber);
                r.Set(7, ResponsibleAgencyCode);
                r.Set(8, X12FullVersion);
                return r;
            }
        }

        public override Segment Trailer
        {
            get
            {
                var r = new Segment("GE");
                // Counts transaction sets, not segments.
                r.Set(1, transactions_.Count.ToString());
                // Repeats GS06 so the trailer matches its header.
                r.Set(2, GroupControlNumber);
                return r;
            }
        }
    }
}
