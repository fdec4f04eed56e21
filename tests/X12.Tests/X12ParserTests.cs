using System;
using System.Linq;
using Xunit;

namespace X12N.Tests
{
    public class X12ParserTests
    {
        private const string Isa = "ISA*00*          *00*          *ZZ*PAYERID        *ZZ*PROVIDERID     *261201*1200*^*00501*000000001*0*T*:~\n";

        [Fact]
        public void Parser271ReadsClientsWithTheirBenefits()
        {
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

            Assert.Equal(2, parser.Clients.Count);
            var jane = parser.Clients[0];
            Assert.Equal(new[] { "DOE", "JANE", "Q", "MA1234567", "F" }, new[] { jane.LastName, jane.FirstName, jane.MiddleName, jane.Medicaid, jane.Sex });
            Assert.Equal(new[] { "12 ELM STREET", "017", "SPRINGFIELD", "IL", "62701" }, new[] { jane.Address, jane.CountyCode, jane.City, jane.State, jane.Zip });
            Assert.Equal(new DateTime(1980, 1, 15), jane.Birthday);
            Assert.Equal(new DateTime?[] { new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), new DateTime(2026, 11, 15), new DateTime(2026, 1, 1), new DateTime(2026, 12, 31) },
                new[] { jane.PlanDate, jane.Date, jane.UpdateDate, jane.StartDate, jane.EndDate });
            Assert.Equal(3, jane.EBRecords.Count);
            Assert.Equal("ONE PHARMACY", jane.EBRecords[0].Message);
            Assert.Equal("-ACTIVE-,SOURC - SOURCE, QMB", jane.Codes);
            var lockIn = Assert.Single(jane.LockIns);
            Assert.Equal(new[] { "MAIN PHARMACY", "1987654321", "2175550100", "SOURC - SOURCE" }, new[] { lockIn.Name, lockIn.Id, lockIn.Phone, lockIn.Type });
            Assert.Equal(new DateTime?[] { new DateTime(2026, 11, 1), new DateTime(2026, 12, 31) }, new[] { lockIn.Start, lockIn.End });

            var richard = parser.Clients[1];
            Assert.Equal(new[] { "ROE", "MA7654321", "M" }, new[] { richard.LastName, richard.Medicaid, richard.Sex });
            Assert.True(richard.EBRecords.Single().IsInactive);
            Assert.Equal("", richard.Codes);
            Assert.Empty(richard.LockIns);
        }
    }
}
