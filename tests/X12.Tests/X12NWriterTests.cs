/*
 * Checks the X12N writer. A Document built from a group and transaction sets must produce exact
 * ISA, GS, ST…SE, GE and IEA text, with counts and control numbers filled in by the writer. Each
 * segment class must write its elements with the given separator, dropping empty trailing
 * elements.
 */
using System;
using System.Linq;
using X12.Tests;
using Xunit;

namespace X12N.Tests
{
    public class X12NWriterTests
    {
        /// <summary>
        /// The loop fills the protected segments_ list directly, and AddLoop writes those segments
        /// in order inside the set.
        /// </summary>
        private class SubscriberLoop : Loop
        {
            public SubscriberLoop()
            {
                segments_.Add(new NM1("IL", true, "DOE", "JANE", "", "", "", "MI", "MA1234567"));
                segments_.Add(new DMG(new DateTime(1980, 1, 15), "F"));
            }
        }

        [Fact]
        public void DocumentWritesHeadersCountsAndControlNumbers()
        {
            var doc = new Document(Document.Types.EligiblityRequest, "SENDER", "RECEIVER", 42);
            // Date and Time are set on both the document and the group because each header writes
            // its own. ISA shows the date as yyMMdd and GS as yyyyMMdd.
            doc.Date = new DateTime(2026, 12, 1);
            doc.Time = new TimeSpan(9, 30, 0);
            var group = doc.AddGroup("HS", "005010X279A1");
            group.Date = doc.Date;
            group.Time = doc.Time;
            var ts = group.AddTransaction(Document.Types.EligiblityRequest);
            ts.AddSegment(new TRN("REQ1", "1512345678", ""));
            ts.AddLoop(new SubscriberLoop());
            // This second set stays empty. It gets control number 0002 and an SE count of 2 for
            // just ST and SE. The first set counts 5 (ST, TRN, two loop segments, SE), and GE
            // counts 2 sets.
            group.AddTransaction(Document.Types.EligiblityRequest);

            var text = doc.ToText('~', '*');

            // The TRN gains a leading 1 element that was not passed to its constructor, and the
            // group's control number is 1.
            Assert.Equal("ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *261201*0930*^*00501*000000042*1*T*:~"
                + "GS*HS*SENDER*RECEIVER*20261201*0930*1*X*005010X279A1~"
                + "ST*270*0001*005010X279A1~TRN*1*REQ1*1512345678~NM1*IL*1*DOE*JANE****MI*MA1234567~DMG*D8*19800115*F~SE*5*0001~"
                + "ST*270*0002*005010X279A1~SE*2*0002~"
                + "GE*2*1~IEA*1*000000042~", text);
        }

        [Fact]
        public void SegmentsWriteTheirElementsWithoutTrailingEmpties()
        {
            // Amounts such as 150.5 must still be written with '.' while the current culture uses
            // ','.
            using var culture = new CommaCulture();
            var segments = new Segment[]
            {
                new NM1("PR", false, "STATE MEDICAID", "ANN", "B", "DR", "", "PI", "PAYER1"),
                new PER("IC", "ANN", "TE", "2175550100", "", "", "", ""),
                new PERContactInformation("ANN", "", "2175550199", ""),
                new N3("12 ELM STREET", ""),
                new N4("SPRINGFIELD", "IL", "62701-1234"),
                new DMG(new DateTime(1980, 1, 15), "M"),
                new DTP("472", DTP.Format.RD8, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30)),
                new DTP("291", DTP.Format.D8, new DateTime(2026, 12, 1)),
                new EQ("30"),
                new HI(':', HI.CodeType.ICD9, "250.00", "401.9"),
                new LX(2),
                new PRV("207Q00000X"),
                new REF("EI", "123456789"),
                new SBR(SBR.PayerResponsibility.S, false),
                new SV1(':', "HC", "99213", 2, "25;59", 150.5f, "11", "1:2"),
                new TRN("REQ1", "1512345678", "ID2"),
            };

            // Empty trailing elements are dropped, but empty ones between filled elements stay. N4
            // drops the '-' from the ZIP code and HI drops the '.' from each code. SV1 splits the
            // modifiers at ';' into components, and the non-person NM1 omits the given first,
            // middle and prefix names.
            Assert.Equal(new[]
            {
                "NM1*PR*2*STATE MEDICAID*****PI*PAYER1",
                "PER*IC*ANN*TE*2175550100",
                "PER*IC*ANN*TE**FX*2175550199",
                "N3*12 ELM STREET",
                "N4*SPRINGFIELD*IL*627011234",
                "DMG*D8*19800115*M",
                "DTP*472*RD8*20261101-20261130",
                "DTP*291*D8*20261201",
                "EQ*30**FAM",
                "HI*BK:25000*BF:4019",
                "LX*2",
                "PRV*BI*PXC*207Q00000X",
                "REF*EI*123456789",
                "SBR*S********MC",
                "SV1*HC:99213:25:59*150.5*UN*2*11**1:2",
                "TRN*1*REQ1*1512345678*ID2",
            }, segments.Select(s => s.ToText('*')));
        }
    }
}
