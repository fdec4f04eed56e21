/*
 * Reads 835 remittance text into RAList. The constructor takes the delimiters from fixed ISA
 * positions and splits the text into indexed segments. Parse then finds the first ISA and the
 * first GS after it, and takes the GS date moved forward to a Monday. For each 835 ST, it reads
 * the TS3 totals and groups every CLP with the segments that follow into a Claim. Claim.Parse
 * records failure in Parsed instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace X12N
{
    public class Parser
    {
        /// <summary>
        /// These defaults are replaced by the characters the constructor reads from the ISA.
        /// </summary>
        private char SegmentTerminator = '~';
        private char ElementSeparator = '*';
        private char SubElementSeparator = '^';

        private List<Segment> segments_ = new List<Segment>();

        private Segment ISA = null;
        private Segment GS = null;

        public RAResult RAList = new RAResult();

        public Parser(string text)
        {
            // get segment terminator
            text = text.Trim();
            // The ISA is fixed width, so offset 105 is the character after ISA16, offset 104 is
            // ISA16 itself and offset 3 follows the tag. Text shorter than 106 characters throws
            // here.
            SegmentTerminator = text[105];
            ElementSeparator = text[3];
            SubElementSeparator = text[104];
            // Text that ends with the terminator leaves an empty last piece, which becomes a
            // segment with an empty tag.
            foreach (var l in text.Split(new char[] { SegmentTerminator }))
            {
                // Index is the position in segments_, which the start arguments and the claim loop
                // depend on.
                segments_.Add(new Segment(l.Trim().Split(new char[] { ElementSeparator }), segments_.Count));
            }
        }

        public Segment FindSegment(string tag, int start = 0, List<Segment> list = null)
        {
            var l = (list == null) ? segments_ : list;
            // Skipping start items means that passing a segment's Index begins the search at that
            // segment itself. Returns null when nothing matches.
            return l.Skip(start).Where(s => s.Tag == tag.ToUpper()).FirstOrDefault();
        }

        public List<Segment> FindSegments(string tag, int start = 0, List<Segment> list = null)
        {
            var l = (list == null) ? segments_ : list;
            // Same search as FindSegment, but returns every match in order, or an empty list when
            // there is none.
            return l.Skip(start).Where(s => s.Tag == tag.ToUpper()).ToList();
        }

        public bool Parse()
        {
            // Each call starts from a fresh result, so repeated calls do not accumulate
            // transactions.
            RAList = new RAResult();

            ISA = FindSegment("ISA", 0);
            if (ISA != null)
            {
                GS = FindSegment("GS", ISA.Index);

                if (GS != null)
                {
                    // Elements[3] is GS04, because the tag is not stored among the elements. A
                    // date that is not in yyyyMMdd form throws out of Parse.
                    RAList.Date = DateTime.ParseExact(GS.Elements[3], "yyyyMMdd", null);
                    // A Wednesday moves five days ahead to the next Monday, and a Monday stays as
                    // it is.
                    while (RAList.Date.DayOfWeek != DayOfWeek.Monday)
                        RAList.Date = RAList.Date.AddDays(1);

                    // Reads every 835 ST from the GS to the end of the text; ST segments of other
                    // types are ignored.
                    var STList = FindSegments("ST", GS.Index).Where(s => s.Elements[0] == "835").ToList();
                    for (int i = 0; i < STList.Count; i++)
                    {
                        var ratr = new RATransaction();
                        var ST = STList[i];
                        // Takes the first SE at or after this ST. If there is none, SE is null and
                        // the next line throws.
                        var SE = FindSegment("SE", ST.Index);
                        // With the ST at 10 and the SE at 25, the range covers segments 10 to 24,
                        // so the SE is excluded.
                        var segranges = segments_.Skip(ST.Index).Take(SE.Index - ST.Index).ToList();
                        // Only the first TS3 is used, and a transaction without one throws out of
                        // Parse.
                        var TS3 = FindSegment("TS3", 0, segranges);

                        // The fifth element is read as the amount, with a period decimal, and
                        // rounded to cents.
                        ratr.Amount += (float)System.Math.Round(System.Convert.ToSingle(TS3.Elements[4], CultureInfo.InvariantCulture), 2);
                        // The fourth element is the count, parsed with the current culture, unlike
                        // the amount.
                        ratr.Count += System.Convert.ToInt32(TS3.Elements[3]);

                        var claims = FindSegments("CLP", 0, segranges);
                        foreach (var claim in claims)
                        {
                            // The CLP goes in first, because Claim.Parse rejects a claim whose
                            // first segment is anything else.
                            ratr.Claims.Add(new Claim());
                            ratr.Claims.Last().Segments.Add(claim);
                            // Collects the segments after the CLP up to the next CLP or the
                            // transaction's SE, neither of them included.
                            for (int j = claim.Index + 1; j < SE.Index && segments_[j].Tag != "CLP"; j++)
                            {
                                ratr.Claims.Last().Segments.Add(segments_[j]);
                            }
                            // A claim that fails to parse is still kept, with Parsed false.
                            ratr.Claims.Last().Parse(SubElementSeparator);
                        }
                        RAList.Transactions.Add(ratr);
                    }
                    // Returns true once a GS is found, even when no 835 set was present.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Date is the GS date moved forward to a Monday, and there is one transaction for each 835
        /// set.
        /// </summary>
        public class RAResult
        {
            public DateTime Date;
            public List<RATransaction> Transactions = new List<RATransaction>();
        }

        public class RATransaction
        {
            public int Count = 0;
            public float Amount = 0;
            public List<Claim> Claims = new List<Claim>();
        }

        /// <summary>
        /// Segments begins with the CLP; Parse derives every other field from that list.
        /// </summary>
        public class Claim
        {
            public bool Parsed = false;
            public List<Segment> Segments = new List<Segment>();
            public string PatientControlNumber = "";
            public Statuses ClaimStatus = Statuses.Unknown;
            public float BilledAmount = 0f;
            public float PaidAmount = 0f;
            public long ICN = 0;
            public string ProviderId = "";
            public string ClientFirstName = "";
            public string ClientLastName = "";
            public string Medicaid = "";
            public List<string> RemarkCodes = new List<string>();
            public List<string> ClaimAdjustmentValues = new List<string>();
            public List<string> LQList = new List<string>();

            public DateTime StartDate;
            public DateTime EndDate;
            public DateTime ServiceDate;
            public string ProcedureCode = "";

            /// <summary>
            /// Cast from the CLP status number: 1 to 4 map to the named values, 22 maps to
            /// Reversal, and any other number becomes an unnamed value.
            /// </summary>
            public enum Statuses
            {
                Unknown,
                Primary,
                Secondary,
                Tertiary,
                Denied,
                Reversal = 22
            }

            /// <summary>
            /// Reads the fields in order and stops at the first exception. Fields set before the
            /// failure keep their values, and Parsed is true only when every step succeeds.
            /// </summary>
            public void Parse(char subElementSeparator = ':')
            {
                try
                {
                    Segment CLP = Segments[0];
                    if (CLP.Tag != "CLP") throw new Exception("First segment not CLP");
                    // Elements are counted from zero after the tag, so Elements[6] is CLP07.
                    PatientControlNumber = CLP.Elements[0];
                    ClaimStatus = (Statuses)(Convert.ToInt32(CLP.Elements[1]));
                    BilledAmount = Convert.ToSingle(CLP.Elements[2], CultureInfo.InvariantCulture);
                    PaidAmount = Convert.ToSingle(CLP.Elements[3], CultureInfo.InvariantCulture);
                    ICN = Convert.ToInt64(CLP.Elements[6]);
                    var NM1QC = Segments.Where(s => s.Tag == "NM1" && s.Elements[0] == "QC").FirstOrDefault(); // Patient
                    var NM182 = Segments.Where(s => s.Tag == "NM1" && s.Elements[0] == "82").FirstOrDefault(); // Provider
                    if (NM1QC == null) throw new Exception("Patient not found");
                    if (NM182 == null) throw new Exception("Provider not found");
                    // Uses NM103 as the last name, NM104 as the first name and NM109 as the ID; a
                    // shorter segment fails the claim.
                    ClientFirstName = NM1QC.Elements[3];
                    ClientLastName = NM1QC.Elements[2];
                    Medicaid = NM1QC.Elements[8];
                    ProviderId = NM182.Elements[8];
                    var MOA = Segments.Where(s => s.Tag == "MOA").FirstOrDefault(); // reference ids
                    if (MOA != null)
                        RemarkCodes.AddRange(MOA.Elements.Skip(2).Take(5).Where(s => s != "").ToList());

                    var date232 = Segments.Where(s => s.Tag == "DTM" && s.Elements[0] == "232").FirstOrDefault(); // remittance date
                    var date233 = Segments.Where(s => s.Tag == "DTM" && s.Elements[0] == "233").FirstOrDefault(); // check date
                    var date472 = Segments.Where(s => s.Tag == "DTM" && s.Elements[0] == "472").FirstOrDefault(); // service date
                    // All three dates are required, so missing any one of them fails the claim.
                    if (date232 == null || date233 == null || date472 == null) throw new Exception("Date segment not found");
                    StartDate = DateTime.ParseExact(date232.Elements[1], "yyyyMMdd", null);
                    EndDate = DateTime.ParseExact(date233.Elements[1], "yyyyMMdd", null);
                    ServiceDate = DateTime.ParseExact(date472.Elements[1], "yyyyMMdd", null);

                    var CAS = Segments.Where(s => s.Tag == "CAS").ToList();
                    if (CAS.Count > 0)
                    {
                        foreach (var c in CAS)
                            ClaimAdjustmentValues.Add(String.Join("*", c.Elements.ToArray()));
                    }

                    var SVC = Segments.Where(s => s.Tag == "SVC").ToList();
                    var LQSegments = Segments.Where(s => s.Tag == "LQ").ToList();
                    // Takes the second element of every LQ, so an LQ with only one element fails
                    // the claim.
                    LQList = LQSegments.Select(s => s.Elements[1]).ToList();

                    // Takes the part after the first sub-element separator in SVC01 from the first
                    // SVC only. A composite with no separator throws, and the claim fails.
                    ProcedureCode = SVC.Select(s => s.Elements[0].Split(new char[] { subElementSeparator })[1]).FirstOrDefault();

                    // Reached only when every step above has succeeded.
                    Parsed = true;
                }
                catch (Exception)
                {
                    // ignore bad claim
                    Parsed = false;
                }
            }
        }

        public class SegmentRange : List<Segment>
        {
        }

        /// <summary>
        /// The parser's own segment form: the tag is upper-cased and kept out of Elements, so
        /// Elements[0] is the first value after the tag.
        /// </summary>
        public class Segment
        {
            public string Tag = null;
            public string[] Elements = new string[0];
            public Int32 Index = -1;

            public Segment(string[] values, Int32 index)
            {
                Index = index;
                Tag = values[0].ToUpper();
                // A piece that holds only a tag gives an empty Elements array.
                Elements = new List<string>(values).GetRange(1, values.Length - 1).ToArray();
            }
        }
    }
}
