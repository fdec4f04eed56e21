/*
 * Checks the X12 writer, whose segment types carry SegmentRules that convert each element as it is
 * set. The rules pad or cut text, zero-fill numbers, format dates and times and fill defaults. The
 * tests then build an interchange by hand, with groups holding transaction sets, and compare the
 * nested text. They also compare each claim segment builder's output to a fixed string. Positions
 * given to Set and Get start at 1 for the first element after the tag.
 */
using System;
using System.Linq;
using Xunit;

namespace X12.Tests
{
    public class X12WriterTests
    {
        private class TestRules : SegmentRules
        {
            /// <summary>
            /// Each rule gives a type and min/max length, separated by ',', ' ' or ';', and an
            /// optional default after a further comma, as ZZ at position 6. Position 7 takes CLM's
            /// SubElement5 as a subfield, so an array of three values is written as ':'-joined
            /// components.
            /// </summary>
            public TestRules()
                : base("TST", "AN,4/6", "N0 3/5", "R,1/18", "DT,8/8", "TM;4/4", "ID-105,2/2,ZZ", "SUB")
            {
                SetSubfield(7, new CLM.SubElement5());
            }
        }

        [Fact]
        public void SegmentConvertsElementsByItsRules()
        {
            // Position 6 is never set and still shows its ZZ default.
            var s = new Segment<TestRules>(1, "AB", 2, 7, 3, 12.5, 4, new DateTime(2026, 12, 1), 5, new DateTime(2026, 12, 1, 14, 5, 0), 7, new object[] { "11", "B", "7" });

            // AN with minimum 4 pads AB with spaces to 4, and N0 with minimum 3 zero-fills 7 to
            // 007. DT writes yyyyMMdd and TM writes hour and minute.
            Assert.Equal("AB  ", s.Get(1));
            Assert.Equal("007", s.Get(2));
            Assert.Equal("ZZ", s.Get(6));
            Assert.Equal("TST*AB  *007*12.5*20261201*1405*ZZ*11:B:7", s.asText);

            // Set converts again on an existing segment. Text over the maximum 6 is cut to ABCDEF.
            // The N0 value keeps digits only, up to the maximum of 5, giving 12345. A string that
            // is not a time gives 0000.
            s.Set(1, "ABCDEFGH", 2, "1,234.567", 5, "not a time");
            Assert.Equal("ABCDEF", s.Get(1));
            Assert.Equal("12345", s.Get(2));
            Assert.Equal("0000", s.Get(5));

            // LimitedCount caps how many elements asText writes, so only positions 1 and 2 follow
            // the tag.
            s.LimitedCount = 2;
            Assert.Equal("TST*ABCDEF*12345", s.asText);
        }

        [Fact]
        public void InterchangeNestsGroupsAndTransactionSets()
        {
            var interchange = new Interchange();
            // Control number 42 is written zero-padded to nine digits, and the date as yyMMdd.
            interchange.Header.Set(6, "SENDER", 8, "RECEIVER", 9, new DateTime(2026, 12, 1), 10, new TimeSpan(9, 30, 0), 11, "^", 12, "00501", 13, 42, 14, "0", 15, "T", 16, ":");
            interchange.Trailer.Set(1, 1, 2, 42);
            var group = new FunctionalGroup();
            group.Header.Set(1, "HC", 2, "SENDER", 3, "RECEIVER", 4, new DateTime(2026, 12, 1), 5, new TimeSpan(9, 30, 0), 6, 1, 7, "X", 8, "005010X222A1");
            group.Trailer.Set(1, 2, 2, 1);
            // Each set holds one LX from LineNumber.Create(i). Its SE count of 3 is set by hand
            // here, not computed.
            for (var i = 1; i <= 2; i++)
            {
                var ts = new TransactionSet();
                ts.Header.Set(1, "837", 2, "000" + i, 3, "005010X222A1");
                ts.Entry.Add(LineNumber.Create(i));
                ts.Trailer.Set(1, 3, 2, "000" + i);
                group.Documents.Add(ts);
            }
            interchange.Groups.Add(group);

            // asText ends each segment with '~' and a newline, which this Split relies on.
            var lines = interchange.asText.Split('\n');

            // Each line's tag is the text before its first '*'. The order shows the groups nested
            // inside the interchange and the sets inside the group.
            Assert.Equal(new[] { "ISA", "GS", "ST", "LX", "SE", "ST", "LX", "SE", "GE", "IEA" }, lines.Select(l => l.Substring(0, l.IndexOf('*'))));
            Assert.Equal("ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *261201*0930*^*00501*000000042*0*T*:~", lines[0]);
            Assert.Equal("GS*HC*SENDER*RECEIVER*20261201*0930*1*X*005010X222A1~", lines[1]);
            Assert.Equal("LX*2~", lines[6]);
            Assert.Equal("SE*3*0002~", lines[7]);
            Assert.Equal("IEA*1*000000042~", lines[9]);
        }

        [Fact]
        public void ClaimSegmentBuildersWriteTheirElements()
        {
            using var culture = new CommaCulture();
            // The builders add fixed elements themselves. BHT wraps the given reference, date and
            // time (with seconds) in 0019, 00 and CH. SubscriberInformation writes 18 only when
            // its flag is true, and CRC keeps only its first three codes. HIDiagnosis drops '.'
            // and marks the first code ABK and the rest ABF. ProfessionalService splits "25, 59"
            // into modifier components, and AMT keeps an empty trailing element.
            var expected = new[]
            {
                new Tuple<ISegment, string>(new Segment<BHT>(3, "REF1", 4, new DateTime(2026, 12, 1), 5, new TimeSpan(9, 30, 15)), "BHT*0019*00*REF1*20261201*093015*CH"),
                new Tuple<ISegment, string>(SubmitterName.Create(false, "NORTH CLINIC", "ANN", "B", "ETIN1"), "NM1*41*2*NORTH CLINIC*****46*ETIN1"),
                new Tuple<ISegment, string>(ReceiverName.Create("STATE MEDICAID", "ETIN2"), "NM1*40*2*STATE MEDICAID*****46*ETIN2"),
                new Tuple<ISegment, string>(PayerName.Create("STATE MEDICAID", "PAYER1"), "NM1*PR*2*STATE MEDICAID*****PI*PAYER1"),
                new Tuple<ISegment, string>(BillingProvider.Create("NORTH CLINIC", "1234567893"), "NM1*85*2*NORTH CLINIC*****XX*1234567893"),
                new Tuple<ISegment, string>(SubscriberName.Create("DOE", "JANE", "Q", "MA1234567"), "NM1*IL*1*DOE*JANE*Q***MI*MA1234567"),
                new Tuple<ISegment, string>(ContactInfo.Create("ANN", "2175550100", "", "ann@example.org"), "PER*IC*ANN*TE*2175550100***EM*ann@example.org"),
                new Tuple<ISegment, string>(new Segment<BillingHierarchial>(1, "1"), "HL*1**20*1"),
                new Tuple<ISegment, string>(new Segment<SubscriberHierarchial>(1, "2"), "HL*2*1*22*0"),
                new Tuple<ISegment, string>(REF.Create("EI", "123456789"), "REF*EI*123456789"),
                new Tuple<ISegment, string>(PRV.Create("BI", "PXC", "207Q00000X"), "PRV*BI*PXC*207Q00000X"),
                new Tuple<ISegment, string>(N3.Create<BillingProviderAddress>("12 ELM STREET", "SUITE 4"), "N3*12 ELM STREET*SUITE 4"),
                new Tuple<ISegment, string>(N4.Create<SubscriberCityStateZip>("SPRINGFIELD", "IL", "62701-1234"), "N4*SPRINGFIELD*IL*627011234"),
                new Tuple<ISegment, string>(SubscriberInformation.Create('P', true, "GRP1", "", ""), "SBR*P*18*GRP1******MC"),
                new Tuple<ISegment, string>(SubscriberInformation.Create('S', false, "GRP1", "", ""), "SBR*S**GRP1******MC"),
                new Tuple<ISegment, string>(Demographics.Create(new DateTime(1980, 1, 15), "F"), "DMG*D8*19800115*F"),
                new Tuple<ISegment, string>(CLM.Create("PCN1", 150.5f, "11", CLM.Type.Replacement, CLM.AcceptCode.A), "CLM*PCN1*150.5***11:B:7*Y*A*Y*Y*P"),
                new Tuple<ISegment, string>(CRC.Create("ZZ", "Y", "01", "02"), "CRC*ZZ*Y*01"),
                new Tuple<ISegment, string>(HIDiagnosis.Create(HIDiagnosis.CodeType.ICD10, "E11.9", "I10"), "HI*ABK:E119*ABF:I10"),
                new Tuple<ISegment, string>(ProfessionalService.Create("HC", "99213", 2, "25, 59", 150.5f), "SV1*HC:99213:25:59*150.5*UN*2*99**1"),
                new Tuple<ISegment, string>(DTP.Create("472", DTP.Format.RD8, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30)), "DTP*472*RD8*20261101-20261130"),
                new Tuple<ISegment, string>(LineNumber.Create(3), "LX*3"),
                new Tuple<ISegment, string>(AMT.Create("F5", 12.5f), "AMT*F5*12.5*"),
            };

            foreach (var e in expected)
                Assert.Equal(e.Item2, e.Item1.asText);
        }

        [Fact]
        public void DiagnosisKeepsTheFirstTwelveCodes()
        {
            // Thirteen codes A1..A13 go in. The expected text holds A1 as ABK and A2..A12 as ABF,
            // so the thirteenth is dropped.
            var codes = Enumerable.Range(1, 13).Select(i => "A" + i).ToArray();

            var hi = HIDiagnosis.Create(HIDiagnosis.CodeType.ICD10, codes);

            Assert.Equal("HI*ABK:A1*" + string.Join("*", codes.Skip(1).Take(11).Select(c => "ABF:" + c)), hi.asText);
        }
    }
}
