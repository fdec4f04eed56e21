/*
 * Turns 835 remittance data into Claim objects that hold Payment lines and CAS adjustments, and it
 * accepts either of two inputs. ProcessSegment takes X12 segments one at a time. It moves step_
 * from None to Claim at each CLP, and to Payment at the claim's first HC service line, filling
 * whichever objects claim_ and payment_ point to. ParsePdf instead walks the lines of report
 * pages: it records where the column labels sit in heading lines, then cuts later rows at those
 * offsets, with pdfStep tracking its place. Start must run before either input adds claims,
 * because Claims is null until it does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace X12N
{
    public class X12Parser835 : X12Parser
    {
        /// <summary>
        /// States of the segment input: None before the first CLP, Claim after a CLP, and Payment
        /// after the claim's first HC service line; a later CLP returns it to Claim.
        /// </summary>
        public enum Step
        {
            None,
            Claim,
            Payment
        }

        /// <summary>
        /// Places in the report text; after each claim row, ProcessLine moves through Claim2,
        /// HeaderEobs, BeforeLineSep, LineHeader and LineData in that order.
        /// </summary>
        public enum PdfSteps
        {
            None,
            Header2,
            LineDetails,
            Total,
            Claim1,
            Claim2,
            Line1,
            DetailsEOBS,
            RemarkCodes,
            LineClaim1,
            LineClaim2,
            HeaderEobs,
            HeaderRemarkCodes,
            BeforeLineSep,
            LineHeader,
            LineData
        }

        private const string PAGE = "PAGE";

        private List<string> pages_;

        /// <summary>
        /// Character offset of each Header1 label in the last line that held all of them, in
        /// Header1 order; the next two arrays do the same for Header2 and LineHeader.
        /// </summary>
        private int[] header1Indexes;

        private int[] header2Indexes;

        private int[] lineheaderIndexes;

        /// <summary>
        /// ParsePdf starts passing lines to ProcessLine after the first line starting with this
        /// that follows a Header2 heading, and ProcessLine uses it to leave HeaderEobs.
        /// </summary>
        private string separator = "-----------------------";

        private const string HEADER_EOBS = "HEADER EOBS:";

        private const string HEADER_REMARK = "HEADER REMARK CODES:";

        /// <summary>
        /// Column labels of a claim row, left to right; GetHeader1Value looks a column up by its
        /// place in this array.
        /// </summary>
        private string[] Header1 = new string[] {
            "ICN"
            , "MEMBER ID"
            , "MEMBER NAME"
            , "BILLED DTE"
            , "P AUTH NO"
            , "PATIENT NUMBER"
        };

        private string[] Header2 = new string[] {
            "COS"
            , "FROM DTE"
            , "THRU DTE"
            , "BILLED"
            , "ALLOWED"
            , "COPAY/DEDUCT"
            , "PT LIAB"
            , "COB"
            , "TOTAL PAID"
        };

        private string[] LineHeader = new string[] {
            "LNN"
            , "FROM DTE"
            , "THRU DTE"
            , "POS"
            , "SPEC"
            , "PROC"
            , "CD"
            , "M1"
            , "M2"
            , "M3"
            , "M4"
            , "UNITS BILLED"
            , "/ALLWD"
            , "BILLED"
            , "ALLOWED"
            , "COB"
            , "PAID"
            , "STATUS"
         };

        /// <summary>
        /// Matches by plain substring search, so the labels may sit anywhere in the line and extra
        /// text does not stop a match.
        /// </summary>
        public bool IsHeader1(string line)
        {
            return Header1.ToList().TrueForAll(h => line.IndexOf(h) >= 0);
        }

        public bool IsHeader2(string line)
        {
            return Header2.ToList().TrueForAll(h => line.IndexOf(h) >= 0);
        }

        public bool IsLineHeader(string line)
        {
            return LineHeader.ToList().TrueForAll(h => line.IndexOf(h) >= 0);
        }

        /// <summary>
        /// ParsePdf reads pages_, which only this constructor sets; the base gets empty text.
        /// </summary>
        public X12Parser835(List<string> pages) : base(string.Empty)
        {
            pages_ = pages;
        }

        public X12Parser835(string text) : base(text)
        {
        }

        /// <summary>
        /// On each page, details and total start false: details turns on at a Header2 heading and
        /// total at the next separator line, and only the lines after that reach ProcessLine. The
        /// separator itself is not passed on, but heading lines after it are, besides updating the
        /// offsets.
        /// </summary>
        public void ParsePdf()
        {
            Start();
            // No branch of ProcessLine matches Claim1, so lines before the first claim row change
            // nothing.
            pdfStep = PdfSteps.Claim1;
            foreach (var page in pages_)
            {
                var details = false;
                var total = false;
                // Empty lines are dropped, so a blank line never counts as the row ProcessLine
                // expects next.
                var lines = page.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    if (IsHeader1(line))
                    {
                        // Offsets are replaced at each heading line and carry over into later
                        // pages that have no heading of their own.
                        header1Indexes = Header1.Select(h => line.IndexOf(h)).ToArray();
                    }
                    if (IsHeader2(line))
                    {
                        header2Indexes = Header2.Select(h => line.IndexOf(h)).ToArray();
                        details = true;
                    }
                    if (IsLineHeader(line))
                    {
                        lineheaderIndexes = LineHeader.Select(h => line.IndexOf(h)).ToArray();
                    }
                    if (details && total)
                    {
                        ProcessLine(line);
                    }
                    else if ((line.StartsWith(separator)) && details)
                    {
                        total = true;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text from the label's offset up to the next label's offset, or to the line end
        /// for the last label, and trims it. Example: with ICN at 0 and MEMBER ID at 16, the ICN
        /// value is Substring(0, 16). The line must reach the next offset, and the offsets must
        /// rise from left to right.
        /// </summary>
        private string GetHeader1Value(string line, string marker)
        {
            var position = Header1.ToList().IndexOf(marker);
            var start = header1Indexes[position];
            var end = (position + 1) < header1Indexes.Length ? header1Indexes[position + 1] : line.Length;
            return line.Substring(start, end - start).Trim();
        }

        /// <summary>
        /// The same cut as GetHeader1Value, using header2Indexes, so a Header2 heading must have
        /// been seen first.
        /// </summary>
        private string GetHeader2Value(string line, string marker)
        {
            var position = Header2.ToList().IndexOf(marker);
            var start = header2Indexes[position];
            var end = (position + 1) < header2Indexes.Length ? header2Indexes[position + 1] : line.Length;
            return line.Substring(start, end - start).Trim();
        }

        /// <summary>
        /// The same cut, using lineheaderIndexes.
        /// </summary>
        private string GetLineValue(string line, string marker)
        {
            var position = LineHeader.ToList().IndexOf(marker);
            var start = lineheaderIndexes[position];
            var end = (position + 1) < lineheaderIndexes.Length ? lineheaderIndexes[position + 1] : line.Length;
            return line.Substring(start, end - start).Trim();
        }

        /// <summary>
        /// Accepts a row whose ICN column is 13 characters and whose MEMBER ID column is 12,
        /// neither holding a space.
        /// </summary>
        private bool IsHeader1Value(string line)
        {
            var trackNumber = GetHeader1Value(line, Header1[0]);
            var memberId = GetHeader1Value(line, Header1[1]);
            return !trackNumber.Contains(' ') && !memberId.Contains(' ')
                && (trackNumber.Length == 13) && (memberId.Length == 12);
        }

        /// <summary>
        /// A claim row is recognized by shape alone and in any state: six space-separated tokens,
        /// the first 13 characters long and the second 12.
        /// </summary>
        private void ProcessLine(string line)
        {
            var tokens = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if ((tokens.Count == 6) 
                && (tokens[0].Length == 13) 
                && (tokens[1].Length == 12))
            {
                // The name column is read as "LAST, FIRST", so "AAA, BBB" gives LastName "AAA" and
                // FirstName "BBB"; the column must contain ", ".
                var name = GetHeader1Value(line, Header1[2]);
                // ControlNumber comes from the PATIENT NUMBER column, TrackNumber from ICN and
                // Medicaid from MEMBER ID.
                claim_ = new Claim()
                {
                    ControlNumber = GetHeader1Value(line, Header1[5]),
                    TrackNumber = GetHeader1Value(line, Header1[0]),
                    Medicaid = GetHeader1Value(line, Header1[1]),
                    FirstName = name.Substring(name.IndexOf(", ") + 1).Trim(),
                    LastName = name.Substring(0, name.IndexOf(", ")).Trim()
                };
                Claims.Add(claim_);
                pdfStep = PdfSteps.Claim2;
            }
            else if (pdfStep == PdfSteps.Claim2)
            {
                // The row right after a claim row is read as its totals through the Header2
                // offsets: Billed from BILLED and Paid from TOTAL PAID.
                claim_.Billed = Convert.ToSingle(GetHeader2Value(line, Header2[3]), CultureInfo.InvariantCulture);
                claim_.Paid = Convert.ToSingle(GetHeader2Value(line, Header2[8]), CultureInfo.InvariantCulture);
                pdfStep = PdfSteps.HeaderEobs;
            }
            else if (pdfStep == PdfSteps.HeaderEobs)
            {
                // Lines under HEADER EOBS are skipped until a separator; the next two lines then
                // move the state to LineHeader and on to LineData.
                if (line.StartsWith(separator))
                {
                    pdfStep = PdfSteps.BeforeLineSep;
                }
            }
            else if (pdfStep == PdfSteps.BeforeLineSep)
            {
                pdfStep = PdfSteps.LineHeader;
            }
            else if (pdfStep == PdfSteps.LineHeader)
            {
                // Nothing is read in LineData; only the next claim row, caught by the first
                // branch, leaves it.
                pdfStep = PdfSteps.LineData;
            }
            else if (pdfStep == PdfSteps.LineData)
            {

            }
        }

        /// <summary>
        /// Null until Start; ProcessSegment and ProcessLine add to it without checking.
        /// </summary>
        public List<Claim> Claims { get; set; }

        /// <summary>
        /// Set from BPR only while step_ is None, that is, before the first CLP; ProductionDate is
        /// set from DTM 405 in the same way.
        /// </summary>
        public float? TotalAmount { get; set; }

        public DateTime? ProductionDate { get; set; }

        public class Claim
        {
            /// <summary>
            /// Cast directly from CLP02, so "1" gives Primary and "22" gives Reversal; any other
            /// integer still casts, as an unnamed value.
            /// </summary>
            public enum Statuses
            {
                Primary = 1,
                Secondary = 2,
                Denied = 4,
                Reversal = 22
            }

            public Statuses? Status { get; set; }

            public string ControlNumber { get; set; }

            public string Medicaid { get; set; }

            public string TrackNumber { get; set; }

            public string Provider { get; set; }

            public float? Billed { get; set; }

            public float? Paid { get; set; }

            public string LastName { get; set; }

            public string FirstName { get; set; }

            public string MiddleName { get; set; }

            public string MOA { get; set; }

            /// <summary>
            /// Null until the claim's first HC service line reaches ProcessSegment.
            /// </summary>
            public List<Payment> Payments { get; set; }

            public string Adjusted { get; set; }
        }

        public class Payment
        {
            public string ProcedureCode { get; set; }

            public string ProcedureModifier { get; set; }

            public float? Charged { get; set; }

            public float? Paid { get; set; }

            public int Units { get; set; }

            public string OriginalProcedureCode { get; set; }

            public string OriginalProcedureModifier { get; set; }

            public int OriginalUnits { get; set; }

            public DateTime? Date { get; set; }

            public List<CAS> CAS { get; set; }

            public string LineControl { get; set; }

            public List<string> RemarkCodes { get; set; }
        }

        /// <summary>
        /// Only the reason and amount are kept; CAS01 and the quantities are not read.
        /// </summary>
        public class CAS
        {
            public string Reason { get; set; }

            public float Amount { get; set; }
        }

        /// <summary>
        /// Segments of transactions other than 835 are ignored. A CLP first opens a claim and is
        /// then routed by the switch into the Claim case, where none of the branches match it.
        /// </summary>
        public override void ProcessSegment(X12Parser.Transaction t, X12Parser.Segment s)
        {
            if (t.Type != "835") return;

            if ((s.Tag == "BPR") && 
                (step_ == Step.None) && (s.Get(0) == "I") && (s.Get(3) == "ACH"))
            {
                // Needs BPR01 "I" and BPR04 "ACH"; BPR02 is rounded to two places, so "1234.567"
                // gives 1234.57.
                TotalAmount = (float)Math.Round(Convert.ToSingle(s.Get(1), CultureInfo.InvariantCulture),2);
            }
            else if (s.Tag == "DTM" && (step_ == Step.None) && (s.Get(0) == "405"))
            {
                // With a null provider, ParseExact uses the current culture, and the value must be
                // eight digits in year, month, day order.
                ProductionDate = DateTime.ParseExact(s.Get(1), "yyyyMMdd", null);
            }

            if (s.Tag == "CLP")
            {
                // Get(0) is the first element after the tag, so Get(6) is CLP07; both amounts are
                // rounded to two places.
                claim_ = new Claim()
                {
                    ControlNumber = s.Get(0),
                    Status = (Claim.Statuses)Convert.ToInt32(s.Get(1)),
                    Billed = (float)Math.Round(Convert.ToSingle(s.Get(2), CultureInfo.InvariantCulture), 2),
                    Paid = (float)Math.Round(Convert.ToSingle(s.Get(3), CultureInfo.InvariantCulture), 2),
                    TrackNumber = s.Get(6)
                };
                Claims.Add(claim_);
                step_ = Step.Claim;
            }

            switch (step_)
            {
                // Claim-level segments fill claim_; a CAS that comes before the first HC service
                // line has no branch here and is not kept.
                case Step.Claim:
                    if ((s.Tag == "NM1") && (s.Get(0) == "QC"))
                    {
                        claim_.LastName = s.Get(2);
                        claim_.FirstName = s.Get(3);
                        claim_.MiddleName = s.Get(4);
                        // Medicaid takes NM109 only when NM108 is "MR", and is null otherwise.
                        claim_.Medicaid = (s.Get(7) == "MR" ? s.Get(8) : null);
                    }
                    else if (s.Tag == "MOA")
                    {
                        claim_.MOA = s.Get(2);
                    }
                    else if ((s.Tag == "REF") && (s.Get(0) == "9C"))
                    {
                        claim_.Adjusted = s.Get(1);
                    }
                    else if (s.Tag == "SVC" && 
                             (s.Get(0).StartsWith("HC")))
                    {
                        // The list is created and the state changed before the recursive call, so
                        // the same SVC re-enters in the Payment case and becomes the first
                        // Payment.
                        claim_.Payments = new List<Payment>();
                        step_ = Step.Payment;
                        ProcessSegment(t, s);
                    }
                    break;

                case Step.Payment:
                    // Every SVC starts a new Payment, whether or not it is HC; the DTM, CAS, REF
                    // and LQ segments after it fill that Payment until the next SVC or CLP.
                    if (s.Tag == "SVC")
                    {
                        payment_ = new Payment();
                        claim_.Payments.Add(payment_);
                        // With ':' as the separator, "HC:99213:25" gives ProcedureCode "99213" and
                        // ProcedureModifier "25"; element 0, the qualifier, is skipped.
                        var codes = s.Get(0).Split(SubElementSeparator);
                        payment_.ProcedureCode = codes[1];
                        if (codes.Length > 2) payment_.ProcedureModifier = codes[2];
                        payment_.Charged = Convert.ToSingle(s.Get(1), CultureInfo.InvariantCulture);
                        payment_.Paid = Convert.ToSingle(s.Get(2), CultureInfo.InvariantCulture);
                        // The paid units are SVC05; an empty element means one unit. Example: an
                        // empty element gives 1, and "3" gives 3.
                        payment_.Units = string.IsNullOrEmpty(s.Get(4).Trim()) ? 1 : Convert.ToInt32(s.Get(4));
                        payment_.CAS = new List<CAS>();
                        payment_.RemarkCodes = new List<string>();
                        if (!string.IsNullOrEmpty(s.Get(5).Trim()))
                        {
                            var originalCodes = s.Get(5).Split(SubElementSeparator);
                            // Split always returns at least one element, so this check passes for
                            // any non-empty value. A composite without a separator then makes
                            // originalCodes[1] throw.
                            if (originalCodes.Any())
                            {
                                payment_.OriginalProcedureCode = originalCodes[1];
                                if (originalCodes.Length > 2) payment_.OriginalProcedureModifier = originalCodes[2];
                            }
                        }

                        // SVC07, the original units, also becomes 1 when empty.
                        payment_.OriginalUnits = string.IsNullOrEmpty(s.Get(6).Trim()) ? 1 : Convert.ToInt32(s.Get(6));
                    }
                    else if ((s.Tag == "DTM") && (s.Get(0) == "472"))
                    {
                        payment_.Date = DateTime.ParseExact(s.Get(1), "yyyyMMdd", null);
                    }
                    else if (s.Tag == "CAS")
                    {
                        // Each number is an amount position and the reason sits just before it, so
                        // up to six pairs are read, such as Get(1) with Get(2) and then Get(4)
                        // with Get(5). Example: "CAS*CO*45*12.5" gives Reason "45" with Amount
                        // 12.5.
                        int[] indexes = { 2, 5, 8, 11, 14, 17 };
                        foreach (var i in indexes)
                        {
                            var reason = s.Get(i - 1);
                            var amount = s.Get(i);
                            // A pair with a null or empty reason is skipped, so empty trailing
                            // groups add nothing.
                            if (!string.IsNullOrEmpty(reason))
                            {
                                payment_.CAS.Add(new CAS()
                                {
                                    Reason = reason,
                                    Amount = Convert.ToSingle(amount, CultureInfo.InvariantCulture)
                                });
                            }
                        }
                    }
                    else if ((s.Tag == "REF") && (s.Get(0) =="6R"))
                    {
                        payment_.LineControl = s.Get(1);
                    }
                    else if ((s.Tag == "LQ") && (s.Get(0) == "HE"))
                    {
                        // Remark codes are appended to the current line in the order they arrive.
                        payment_.RemarkCodes.Add(s.Get(1));
                    }
                    break;
            }
        }

        public override void Start()
        {
            // Claims is created here; Parse and ParsePdf both call this first.
            Claims = new List<Claim>();
        }

        /// <summary>
        /// ParsePdf sets this to Claim1 and ProcessLine moves it on.
        /// </summary>
        private PdfSteps pdfStep = PdfSteps.None;

        private Step step_ = Step.None;

        /// <summary>
        /// The current claim, replaced by each CLP or claim row and written to by the segments or
        /// rows that follow.
        /// </summary>
        private Claim claim_ = null;

        /// <summary>
        /// The current service line, replaced by each SVC in the Payment case.
        /// </summary>
        private Payment payment_ = null;
    }
}
