/*
 * Builds eligibility client records from 271 transactions, using a state machine driven by
 * ProcessSegment. An HL segment whose second element is 2 opens a new Client. Later segments fill
 * its name, address, demographic and date fields until an EB switches to benefit records. An LS
 * then collects loop entries for the current benefit until LE returns to benefit mode. The current
 * client, benefit, loop and step live in fields shared across calls, so segments must arrive in
 * file order, which Parse provides after Start creates Clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace X12N
{
    public class X12Parser271 : X12Parser
    {
        /// <summary>
        /// LockIns and Codes are recomputed from EBRecords on every read.
        /// </summary>
        public class Client
        {
            public string LastName { get; set; }
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string Medicaid { get; set; }
            public string Sex { get; set; }
            public DateTime Birthday { get; set; }
            public string Address { get; set; }
            public string CountyCode { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
            public DateTime? PlanDate { get; set; }
            public DateTime? UpdateDate { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public List<LockIn> LockIns
            {
                get
                {
                    var r = new List<LockIn>();
                    var codes = new string[] {
                        EligibilityBenefitBRecord.SOURCE
                    };

                    // Only benefit records whose ProgramCode equals SOURCE qualify. Each of their
                    // loop entries with LoopId "2120" becomes one LockIn carrying that record's
                    // program code and dates, and the list is empty when none match.
                    var list = EBRecords.Where(eb => codes.Contains(eb.ProgramCode)).ToList();
                    foreach (var eb in list)
                    {
                        var segments = eb.LSRecords.Where(ls => ls.LoopId == "2120").ToList();

                        if (segments.Any())
                            r.AddRange(segments.Select(ls => new LockIn {
                                Name = ls.Name,
                                Phone = ls.Phone,
                                Id = ls.Id,
                                Type = eb.ProgramCode,
                                Start = eb.StartDate,
                                End = eb.EndDate
                            }));
                    }
                    return r;
                }
            }
            public string Codes
            {
                get
                {
                    // With active MC records whose program codes are A, B, A, the result is
                    // "-ACTIVE-,A, B"; with none it is "".
                    var eblist = EBRecords.Where(s => s.IsActive && s.InsuranceTypeCode == "MC").ToList();
                    if (!eblist.Any()) return "";
                    return "-ACTIVE-," + string.Join(", ", eblist.Select(s => s.ProgramCode).Distinct().ToList());
                }
            }
            public DateTime? Date { get; set; }
            public List<EligibilityBenefitBRecord> EBRecords = new List<EligibilityBenefitBRecord>();
        }
        public class LS
        {
            public string Name { get; set; }
            public string Id { get; set; }
            public string Phone { get; set; }
            public string IdType { get; set; }
            public string LoopId { get; set; }
        }
        public class LockIn
        {
            public string Name { get; set; }
            public string Id { get; set; }
            public string Phone { get; set; }
            public string Type { get; set; }
            public DateTime? Start { get; set; }
            public DateTime? End { get; set; }
        }
        public class EligibilityBenefitBRecord
        {
            public EligibilityBenefitBRecord()
            {
                LSRecords = new List<LS>();
            }            

            public List<LS> LSRecords { get; set; }

            public DateTime? StartDate { get; set; }

            public DateTime? EndDate { get; set; }

            public string Information { get; set; }

            public string ServiceTypeCode { get; set; }

            public string InsuranceTypeCode { get; set; }

            public string ProgramCode { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Any Information value other than "1" or "6" makes both flags false.
            /// </summary>
            public bool IsActive { get { return Information == "1"; } }

            public bool IsInactive { get { return Information == "6"; } }

            public const string SOURCE = "SOURC - SOURCE";
        }

        public X12Parser271(String text)
            : base(text)
        {
        }

        public List<Client> Clients
        { get; set; }

        /// <summary>
        /// The step stays None until the first qualifying HL, so any segment before it is ignored.
        /// </summary>
        public enum Step
        {
            None,
            Client,
            EB,
            LS,
        }

        /// <summary>
        /// Start resets only Clients, so these carry across transactions until the next qualifying
        /// HL replaces the client.
        /// </summary>
        private Client client_ = null;
        private EligibilityBenefitBRecord eb_ = null;
        private LS ls_ = null;
        private Step step_ = Step.None;

        public override void ProcessSegment(Transaction t, Segment s)
        {
            // Non-271 transactions return before any state changes.
            if (t.Type != "271") return;
            // Checked before the switch, so a qualifying HL starts a new client from any step,
            // even inside an LS loop; the HL itself then matches no case.
            if (s.Tag == "HL" && s.Get(1) == "2")
            {
                client_ = new Client();
                Clients.Add(client_);
                step_ = Step.Client;
            }

            switch (step_)
            {
                case Step.Client:
                    {
                        if (s.Tag == "NM1")
                        {
                            client_.LastName = s.Get(2);
                            client_.FirstName = s.Get(3);
                            client_.MiddleName = s.Get(4);
                            // Medicaid takes the ninth element only when the eighth is "MI", and
                            // is otherwise set to null.
                            client_.Medicaid = (s.Get(7) == "MI") ? s.Get(8) : null;
                        }
                        else if (s.Tag == "N3")
                        {
                            client_.Address = s.Get(0);
                            client_.CountyCode = s.Get(1);
                        }
                        else if (s.Tag == "N4")
                        {
                            client_.City = s.Get(0);
                            client_.State = s.Get(1);
                            client_.Zip = s.Get(2);
                        }
                        else if (s.Tag == "DMG")
                        {
                            client_.Birthday = DateTime.ParseExact(s.Get(1), "yyyyMMdd", null);
                            client_.Sex = s.Get(2);
                        }
                        else if (s.Tag == "DTP")
                        {
                            var c = s.Get(0);
                            // Parsed before the code is checked, so a malformed date throws even
                            // for a code the switch ignores.
                            var d = DateTime.ParseExact(s.Get(2), "yyyyMMdd", null);
                            switch (c)
                            {
                                case "291":
                                    client_.PlanDate = d;
                                    client_.Date = d;
                                    break;
                                case "152":
                                    client_.UpdateDate = d;
                                    break;
                                case "356":
                                    client_.StartDate = d;
                                    break;
                                case "357":
                                    client_.EndDate = d;
                                    break;
                            }
                        }
                        else if (s.Tag == "EB")
                        {
                            // The first EB switches the step, resets the benefit list and
                            // re-enters ProcessSegment with the same segment so the EB case
                            // records it.
                            step_ = Step.EB;
                            client_.EBRecords = new List<EligibilityBenefitBRecord>();
                            ProcessSegment(t, s);
                        }
                    }
                    break;
                case Step.EB:
                    {
                        if (s.Tag == "EB")
                        {
                            // Each EB becomes the current record, and the MSG, DTP and LS segments
                            // after it attach to it.
                            eb_ = new EligibilityBenefitBRecord();
                            eb_.Information = s.Get(0);
                            eb_.ServiceTypeCode = s.Get(2);
                            eb_.InsuranceTypeCode = s.Get(3);
                            eb_.ProgramCode = s.Get(4);
                            client_.EBRecords.Add(eb_);
                        }
                        else if (s.Tag == "MSG")
                        {
                            eb_.Message = s.Get(0);
                        }
                        else if (s.Tag == "DTP" && s.Get(0) == "307")
                        {
                            // With qualifier "RD8", "start-end" sets both dates; any other
                            // qualifier sets only StartDate, from the text before the first
                            // hyphen.
                            var cm = s.Get(1);
                            var dates = s.Get(2).Split('-');
                            eb_.StartDate = DateTime.ParseExact(dates[0], "yyyyMMdd", null);
                            if (cm == "RD8") eb_.EndDate = DateTime.ParseExact(dates[1], "yyyyMMdd", null);
                        }
                        else if (s.Tag == "LS")
                        {
                            // While in LS mode, EB, MSG and DTP segments are ignored until an LE
                            // returns to EB mode.
                            step_ = Step.LS;
                            ls_ = new LS();
                            ls_.LoopId = s.Get(0);
                            eb_.LSRecords.Add(ls_);
                        }
                    }
                    break;
                case Step.LS:
                    {
                        if (s.Tag == "LE")
                        {
                            step_ = Step.EB;
                        }
                        else if (s.Tag == "NM1")
                        {
                            ls_.Name = s.Get(2);
                            ls_.IdType = s.Get(7);
                            ls_.Id = s.Get(8);
                        }
                        else if (s.Tag == "PER" && s.Get(0) == "IC" && s.Get(2) == "TE")
                        {
                            ls_.Phone = s.Get(3);
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Parse calls this first, so Clients exists before any segment is processed, and each
        /// Parse replaces the list.
        /// </summary>
        public override void Start()
        {
            Clients = new List<Client>();
        }
    }
}
