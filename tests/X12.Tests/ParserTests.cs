/*
 * Exercises the parsers on inline X12 text. X12Parser splits an interchange into transaction sets
 * and reads elements. X12Parser271 turns hierarchy levels into clients with benefits and lock-ins,
 * and X12Parser835 turns CLP loops into claims with service lines or reads fixed-column page text.
 * Parser fills a remittance advice list and flags claims it cannot complete. Every X12 input
 * starts with the shared Isa, which fixes '*' as element separator, ':' as component separator and
 * '~' as terminator. Tests that read decimals run under CommaCulture to show the amounts do not
 * follow the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using X12.Tests;
using Xunit;

namespace X12N.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Newlines follow some terminators in every input, so the parsers are expected to skip
        /// them between segments.
        /// </summary>
        private const string Isa = "ISA*00*          *00*          *ZZ*PAYERID        *ZZ*PROVIDERID     *261201*1200*^*00501*000000001*0*T*:~\n";

        /// <summary>
        /// Holds one 835 with three claims. PCN001 has status 1 and two service lines, and PCN002
        /// has status 4 and nothing paid. PCN003 has a REF*9C and a zero-charge line. The Parser
        /// tests reuse this text and cut segments out of it.
        /// </summary>
        private const string Remittance = Isa
            + "GS*HP*PAYERID*PROVIDERID*20261202*0900*1*X*005010X221A1~ST*835*0001~\n"
            + "BPR*I*350.5*C*ACH*CCP*01*011000015*DA*123456*1512345678**01*021000021*DA*654321*20261202~TRN*1*12345*1512345678~\n"
            + "DTM*405*20261201~N1*PR*STATE MEDICAID~LX*1~TS3*1234567893*11*20261231*3*480.25~\n"
            + "CLP*PCN001*1*300*250.5**MC*2026335000001~NM1*QC*1*DOE*JANE*Q***MR*MA1234567~NM1*82*1*SMITH*ANN****XX*1234567893~\n"
            + "MOA*0*5*MA130*N14~DTM*232*20261101~DTM*233*20261130~\n"
            + "SVC*HC:99213:25*150.5*100**2*HC:99214*3~DTM*472*20261105~CAS*CO*45*30.5**253*20~REF*6R*LINE1~LQ*HE*N130~\n"
            + "SVC*HC:97110:GP*150*150.5~DTM*472*20261106~LQ*HE*M80~\n"
            + "CLP*PCN002*4*100*0**MC*2026335000002~NM1*QC*1*ROE*RICHARD****MR*MA7654321~NM1*82*1*SMITH*ANN****XX*1234567893~\n"
            + "DTM*232*20261107~DTM*233*20261107~SVC*HC:99212*100*0**1~DTM*472*20261107~\n"
            + "CLP*PCN003*1*80.25*0**MC*2026335000003~NM1*QC*1*POE*EDGAR****MR*MA5555555~NM1*82*1*SMITH*ANN****XX*1234567893~\n"
            + "REF*9C*2026300000009~DTM*232*20261108~DTM*233*20261108~SVC*HC:97110*0*0~DTM*472*20261108~\n"
            + "SE*36*0001~GE*1*1~IEA*1*000000001~";

        [Fact]
        public void X12ParserSplitsTransactionsAndReadsElements()
        {
            // An NTE sits between the first SE and the next ST. The expected segment lists below
            // hold no NTE, so text outside ST..SE is not kept.
            var text = Isa
                + "GS*HB*PAYERID*PROVIDERID*20261201*1200*1*X*005010X279A1~ST*835*0001~BPR*I*12.345~SE*3*0001~\n"
                + "NTE*OUTSIDE~ST*271*0002~DTP*307*RD8*20261101-20261231~DTP*472*D8*20261105~SE*4*0002~GE*2*1~IEA*1*000000001~";

            var parser = new X12Parser(text);

            Assert.Equal(new DateTime(2026, 12, 1), parser.GSDate);
            // Get is zero-based over the elements after the tag: index 12 is the thirteenth ISA
            // element (the control number), and GS.Get(0) is the first GS element.
            Assert.Equal("000000001", parser.ISA.Get(12));
            Assert.Equal("HB", parser.GS.Get(0));
            Assert.Equal(new[] { "835", "271" }, parser.Transactions.Select(t => t.Type));
            Assert.Equal(new[] { "ST", "BPR", "SE" }, parser.Transactions[0].Segments.Select(s => s.Tag));
            Assert.Equal(new[] { "ST", "DTP", "DTP", "SE" }, parser.Transactions[1].Segments.Select(s => s.Tag));
            // The culture's decimal separator is ',', yet 12.345 is still read with '.' as the
            // decimal point. The expected 12.35 shows GetFloat rounds to two places.
            using (new CommaCulture())
                Assert.Equal(12.35f, parser.Transactions[0].Segments[1].GetFloat(1));
            // GetDTP splits an RD8 range at '-' into two dates, gives one date for D8, and gives
            // null on a segment that is not a DTP, here the ST.
            Assert.Equal(new DateTime?[] { new DateTime(2026, 11, 1), new DateTime(2026, 12, 31) }, parser.Transactions[1].Segments[1].GetDTP);
            Assert.Equal(new DateTime?[] { new DateTime(2026, 11, 5) }, parser.Transactions[1].Segments[2].GetDTP);
            Assert.Null(parser.Transactions[1].Segments[0].GetDTP);
        }

        [Fact]
        public void Parser271ReadsClientsWithTheirBenefits()
        {
            // Holds two subscriber levels (HL type 22) under one receiver. The first has an EB
            // with a MSG and an LS/LE loop naming a pharmacy, followed by two more EBs. The second
            // has a single EB whose first element is 6.
            var text = Isa
                + "GS*HB*PAYERID*PROVIDERID*20261201*1200*1*X*005010X279A1~ST*271*0001*005010X279A1~BHT*0022*11*REQ1*20261201*1200~\n"
                + "HL*1**20*1~NM1*PR*2*STATE MEDICAID*****PI*PAYER1~HL*2*1*21*1~NM1*1P*2*NORTH CLINIC*****XX*1234567893~\n"
                + "HL*3*2*22*0~NM1*IL*1*DOE*JANE*Q***MI*MA1234567~N3*12 ELM STREET*017~N4*SPRINGFIELD*IL*62701~DMG*D8*19800115*F~\n"
                + "DTP*291*D8*20261201~DTP*152*D8*20261115~DTP*356*D8*20260101~DTP*357*D8*20261231~\n"
                + "EB*1*IND*30*MC*SOURC - SOURCE~DTP*307*RD8*20261101-20261231~MSG*ONE PHARMACY~\n"
                + "LS*2120~NM1*P3*2*MAIN PHARMACY*****XX*1987654321~PER*IC**TE*2175550100~LE*2120~\n"
                + "EB*1*IND*30*MC*QMB~EB*6*IND*30*MC*SLMB~\n"
                + "HL*4*2*22*0~NM1*IL*1*ROE*RICHARD****MI*MA7654321~DMG*D8*19750704*M~EB*6*IND*30*MC*FULL~\n"
                + "SE*27*0001~GE*1*1~IEA*1*000000001~";
            var parser = new X12Parser271(text);

            parser.Parse();

            // Each HL 22 level becomes one client, in file order.
            Assert.Equal(2, parser.Clients.Count);
            var jane = parser.Clients[0];
            Assert.Equal(new[] { "DOE", "JANE", "Q", "MA1234567", "F" }, new[] { jane.LastName, jane.FirstName, jane.MiddleName, jane.Medicaid, jane.Sex });
            // The second N3 element is read as CountyCode, not as a second address line.
            Assert.Equal(new[] { "12 ELM STREET", "017", "SPRINGFIELD", "IL", "62701" }, new[] { jane.Address, jane.CountyCode, jane.City, jane.State, jane.Zip });
            Assert.Equal(new DateTime(1980, 1, 15), jane.Birthday);
            // PlanDate and Date both come from the one DTP*291. DTP 152, 356 and 357 fill
            // UpdateDate, StartDate and EndDate in that order.
            Assert.Equal(new DateTime?[] { new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), new DateTime(2026, 11, 15), new DateTime(2026, 1, 1), new DateTime(2026, 12, 31) },
                new[] { jane.PlanDate, jane.Date, jane.UpdateDate, jane.StartDate, jane.EndDate });
            // Each EB gives one record, and the MSG that follows the first EB is attached to it as
            // Message.
            Assert.Equal(3, jane.EBRecords.Count);
            Assert.Equal("ONE PHARMACY", jane.EBRecords[0].Message);
            // Only status-1 records feed Codes: SLMB from the status-6 EB is absent. The second
            // client, whose one EB has status 6, gets an empty string.
            Assert.Equal("-ACTIVE-,SOURC - SOURCE, QMB", jane.Codes);
            var lockIn = Assert.Single(jane.LockIns);
            // The lock-in takes its name and id from the NM1 inside LS/LE and the phone from the
            // PER. Its Type is the enclosing EB's fifth element, and its dates come from that EB's
            // DTP*307 range.
            Assert.Equal(new[] { "MAIN PHARMACY", "1987654321", "2175550100", "SOURC - SOURCE" }, new[] { lockIn.Name, lockIn.Id, lockIn.Phone, lockIn.Type });
            Assert.Equal(new DateTime?[] { new DateTime(2026, 11, 1), new DateTime(2026, 12, 31) }, new[] { lockIn.Start, lockIn.End });

            var richard = parser.Clients[1];
            Assert.Equal(new[] { "ROE", "MA7654321", "M" }, new[] { richard.LastName, richard.Medicaid, richard.Sex });
            Assert.True(richard.EBRecords.Single().IsInactive);
            Assert.Equal("", richard.Codes);
            Assert.Empty(richard.LockIns);
        }

        [Fact]
        public void Parser835ReadsClaimsAndTheirServiceLines()
        {
            var parser = new X12Parser835(Remittance);

            using (new CommaCulture())
                parser.Parse();

            // TotalAmount is the second BPR element and ProductionDate comes from DTM*405.
            Assert.Equal(350.5f, parser.TotalAmount);
            Assert.Equal(new DateTime(2026, 12, 1), parser.ProductionDate);
            Assert.Equal(3, parser.Claims.Count);
            var paid = parser.Claims[0];
            // MOA takes the first remark code of the MOA segment, and Adjusted stays null because
            // this claim has no REF*9C.
            Assert.Equal(new[] { "PCN001", "2026335000001", "DOE", "JANE", "Q", "MA1234567", "MA130", null },
                new[] { paid.ControlNumber, paid.TrackNumber, paid.LastName, paid.FirstName, paid.MiddleName, paid.Medicaid, paid.MOA, paid.Adjusted });
            Assert.Equal(X12Parser835.Claim.Statuses.Primary, paid.Status);
            // Billed and Paid are the third and fourth CLP elements.
            Assert.Equal(new float?[] { 300f, 250.5f }, new[] { paid.Billed, paid.Paid });
            Assert.Equal(2, paid.Payments.Count);
            var line = paid.Payments[0];
            // The first SVC composite splits on ':' into code and modifier. The sixth element,
            // HC:99214, gives the original code, and its missing third part leaves the original
            // modifier null. REF*6R becomes LineControl.
            Assert.Equal(new[] { "99213", "25", "99214", null, "LINE1" }, new[] { line.ProcedureCode, line.ProcedureModifier, line.OriginalProcedureCode, line.OriginalProcedureModifier, line.LineControl });
            Assert.Equal(new float?[] { 150.5f, 100f }, new[] { line.Charged, line.Paid });
            // Units is SVC element 5 (2) and OriginalUnits is element 7 (3).
            Assert.Equal(new[] { 2, 3 }, new[] { line.Units, line.OriginalUnits });
            Assert.Equal(new DateTime(2026, 11, 5), line.Date);
            // The CAS holds two reason/amount pairs, 45/30.5 and 253/20, giving two entries. The
            // group code CO is not part of them.
            Assert.Equal(new[] { "45:30.5", "253:20" }, line.CAS.Select(c => c.Reason + ":" + c.Amount));
            Assert.Equal(new[] { "N130" }, line.RemarkCodes);
            line = paid.Payments[1];
            Assert.Equal(new[] { "97110", "GP" }, new[] { line.ProcedureCode, line.ProcedureModifier });
            // This SVC has no unit elements, and both counts come back as 1.
            Assert.Equal(new[] { 1, 1 }, new[] { line.Units, line.OriginalUnits });
            Assert.Equal(new DateTime(2026, 11, 6), line.Date);
            Assert.Empty(line.CAS);
            Assert.Equal(new[] { "M80" }, line.RemarkCodes);

            var denied = parser.Claims[1];
            Assert.Equal(X12Parser835.Claim.Statuses.Denied, denied.Status);
            Assert.Equal(new float?[] { 100f, 0f }, new[] { denied.Billed, denied.Paid });
            Assert.Equal("99212", denied.Payments.Single().ProcedureCode);

            var adjusted = parser.Claims[2];
            // Adjusted takes the REF*9C value of this claim.
            Assert.Equal(new[] { "PCN003", "POE", "2026300000009" }, new[] { adjusted.ControlNumber, adjusted.LastName, adjusted.Adjusted });
            Assert.Equal(1, adjusted.Payments.Single().Units);
        }

        [Fact]
        public void ParsePdfReadsTheClaimRowsOfEveryPage()
        {
            // The two format strings set fixed-width columns. A claim's first row holds ICN,
            // member id, name, billed date, authorization number and patient number, and its
            // second row holds the amounts.
            var top = "{0,-15}{1,-14}{2,-20}{3,-12}{4,-11}{5}\n";
            var amounts = "{0,-5}{1,-11}{2,-11}{3,-10}{4,-10}{5,-14}{6,-9}{7,-8}{8}\n";
            var head = "REMITTANCE ADVICE\n" + string.Format(top, "ICN", "MEMBER ID", "MEMBER NAME", "BILLED DTE", "P AUTH NO", "PATIENT NUMBER")
                + string.Format(amounts, "COS", "FROM DTE", "THRU DTE", "BILLED", "ALLOWED", "COPAY/DEDUCT", "PT LIAB", "COB", "TOTAL PAID")
                + new string('-', 60) + "\n";
            // The member id is "MA" plus the ICN without its first three characters, so
            // 2026335000001 gives MA6335000001, which the Medicaid column must read back.
            Func<string, string, string, string, string, string> claim = (icn, name, pcn, billed, paid) =>
                string.Format(top, icn, "MA" + icn.Substring(3), name, "11/05/2026", "", pcn)
                + string.Format(amounts, "12", "11/05/2026", "11/05/2026", billed, paid, "0.00", "0.00", "0.00", paid);
            var pages = new List<string>
            {
                head + claim("2026335000001", "DOE, JANE", "PCN001", "150.00", "100.00") + claim("2026335000002", "ROE, RICHARD", "PCN002", "80.00", "0.00"),
                head + claim("2026335000003", "POE, EDGAR", "PCN003", "75.50", "60.25"),
            };
            // This constructor takes page texts instead of X12 text, and ParsePdf is the method
            // that reads them.
            var parser = new X12Parser835(pages);

            using (new CommaCulture())
                parser.ParsePdf();

            // Claims from both pages come back in page order, with the "LAST, FIRST" name column
            // split into LastName and FirstName.
            Assert.Equal(new[]
            {
                "PCN001|2026335000001|MA6335000001|DOE|JANE|150|100",
                "PCN002|2026335000002|MA6335000002|ROE|RICHARD|80|0",
                "PCN003|2026335000003|MA6335000003|POE|EDGAR|75.5|60.25",
            }, parser.Claims.Select(c => string.Join("|", c.ControlNumber, c.TrackNumber, c.Medicaid, c.LastName, c.FirstName, c.Billed, c.Paid)));
        }

        [Fact]
        public void ParserFillsRemittanceAdviceList()
        {
            var parser = new Parser(Remittance);

            using (new CommaCulture())
                Assert.True(parser.Parse());

            Assert.Equal(new DateTime(2026, 12, 7), parser.RAList.Date);
            var ts = Assert.Single(parser.RAList.Transactions);
            // Count is the number of claims (3), and Amount is the TS3 total 480.25, not the BPR
            // total 350.5.
            Assert.Equal(3, ts.Count);
            Assert.Equal(480.25f, ts.Amount);
            Assert.All(ts.Claims, c => Assert.True(c.Parsed));
            var claim = ts.Claims[0];
            // ProviderId comes from the NM1*82, and ProcedureCode is the code of the claim's first
            // SVC.
            Assert.Equal(new[] { "PCN001", "Primary", "300", "250.5", "2026335000001", "1234567893", "JANE", "DOE", "MA1234567", "99213" },
                new[] { claim.PatientControlNumber, claim.ClaimStatus.ToString(), claim.BilledAmount.ToString(), claim.PaidAmount.ToString(), claim.ICN.ToString(), claim.ProviderId, claim.ClientFirstName, claim.ClientLastName, claim.Medicaid, claim.ProcedureCode });
            // StartDate and EndDate come from DTM 232 and 233, and ServiceDate from the first DTM
            // 472.
            Assert.Equal(new[] { new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), new DateTime(2026, 11, 5) }, new[] { claim.StartDate, claim.EndDate, claim.ServiceDate });
            // RemarkCodes holds the MOA codes after its two numeric elements.
            Assert.Equal(new[] { "MA130", "N14" }, claim.RemarkCodes);
            // Each CAS segment is kept as the raw text of its elements after the tag, still joined
            // by '*'.
            Assert.Equal(new[] { "CO*45*30.5**253*20" }, claim.ClaimAdjustmentValues);
            // LQList gathers the LQ codes of every service line of the claim, in order.
            Assert.Equal(new[] { "N130", "M80" }, claim.LQList);
            Assert.Equal(Parser.Claim.Statuses.Denied, ts.Claims[1].ClaimStatus);
            // Elements is zero-based, so Elements[1] is the DTM date. Each claim's segments stop
            // before the next CLP or the SE, so the last claim ends at its DTM*472.
            Assert.Equal(new[] { "LQ M80", "DTM 20261107", "DTM 20261108" }, ts.Claims.Select(c => c.Segments.Last().Tag + " " + c.Segments.Last().Elements[1]));
        }

        [Fact]
        public void ParserKeepsIncompleteClaimsUnparsedAndNeedsAnIsa()
        {
            // Removes the second claim's DTM*232 and the third claim's QC NM1. Parse still returns
            // true, but only the untouched first claim is marked Parsed.
            var parser = new Parser(Remittance.Replace("DTM*232*20261107~", "").Replace("NM1*QC*1*POE*EDGAR****MR*MA5555555~", ""));

            Assert.True(parser.Parse());
            Assert.Equal(new[] { true, false, false }, parser.RAList.Transactions.Single().Claims.Select(c => c.Parsed));

            // Replacing every ':' also changes the ISA component separator to '>'. The codes are
            // still split out, so the separator is taken from the ISA.
            parser = new Parser(Remittance.Replace(':', '>'));
            Assert.True(parser.Parse());
            Assert.Equal(new[] { "99213", "99212", "97110" }, parser.RAList.Transactions.Single().Claims.Select(c => c.ProcedureCode));

            // With no segment tagged ISA, Parse returns false.
            Assert.False(new Parser(Remittance.Replace("ISA*", "IXA*")).Parse());
        }
    }
}
