/*
 * Runs one of three paths, chosen by the command line. With no argument, it builds a 270 request
 * in memory and prints it. With a file path, it reads the file and checks the type of its first
 * transaction set. It then parses the text again with the matching type-specific parser and prints
 * either the clients of a 271 or the claims and service lines of an 835. Each specific parser must
 * have Parse called before its lists are read. A file of any other type prints nothing.
 */
using System;
using System.IO;
using System.Linq;
using X12N;

namespace X12Example
{
    /// <summary>
    /// Prints the clients of a 271 or the claims of an 835 named on the command line; with no file
    /// it writes a 270 eligibility request.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                // The last argument becomes the interchange control number, written zero-padded to
                // nine digits in the ISA and IEA, as the writer tests show.
                var doc = new Document(Document.Types.EligiblityRequest, "PROVIDERID", "PAYERID", 1);
                // AddGroup opens the GS group and AddTransaction the ST set inside it. Segments
                // added to ts are written between that set's ST and SE, and ToText fills in the SE
                // and GE counts.
                var ts = doc.AddGroup("HS", "005010X279A1").AddTransaction(Document.Types.EligiblityRequest);
                // Segment takes element-position and value pairs, so element 1 is "0022" and
                // element 4 is today's date as yyyyMMdd.
                ts.AddSegment(new Segment("BHT", 1, "0022", 2, "13", 3, "REQ0001", 4, DateTime.Today.ToString("yyyyMMdd")));
                // Each HL gives its own id at position 1 and its parent id at 2, which the top
                // level leaves out. It gives its level type at 3, and at 4 whether child levels
                // follow: 1 for the source and receiver, 0 for the subscriber, which is the leaf.
                ts.AddSegment(new Segment("HL", 1, 1, 3, (int)HL.Types.InformationSource, 4, 1));
                // With the person flag false, NM1 writes entity type 2 and drops the name parts
                // after the organisation name; true writes 1 with first name and the rest.
                ts.AddSegment(new NM1("PR", false, "STATE MEDICAID", "", "", "", "", "PI", "MEDICAID01"));
                ts.AddSegment(new Segment("HL", 1, 2, 2, 1, 3, (int)HL.Types.Receiver, 4, 1));
                ts.AddSegment(new NM1("1P", false, "NORTH CLINIC", "", "", "", "", "XX", "1234567893"));
                ts.AddSegment(new Segment("HL", 1, 3, 2, 2, 3, (int)HL.Types.Subscriber, 4, 0));
                ts.AddSegment(new TRN("REQ0001", "1512345678", ""));
                ts.AddSegment(new NM1("IL", true, "DOE", "JANE", "", "", "", "MI", "MA1234567"));
                ts.AddSegment(new DMG(new DateTime(1980, 1, 15), "F"));
                ts.AddSegment(new DTP("291", DTP.Format.D8, DateTime.Today));
                ts.AddSegment(new EQ("30"));
                // ToText takes the segment terminator, then the element separator. The Replace
                // only adds a newline after each terminator so every segment prints on its own
                // line.
                Console.Write(doc.ToText('~', '*').Replace("~", "~\n"));
                return;
            }

            var text = File.ReadAllText(args[0]);
            // This generic parse is used only to read the type. First throws if the text holds no
            // transaction set.
            var type = new X12Parser(text).Transactions.First().Type;
            if (type == "271")
            {
                var p = new X12Parser271(text);
                p.Parse();
                foreach (var c in p.Clients)
                {
                    Console.WriteLine("{0}, {1} {2}: {3}", c.LastName, c.FirstName, c.Medicaid, c.Codes);
                    foreach (var l in c.LockIns)
                        Console.WriteLine("  lock-in {0} {1} {2} {3:d}-{4:d}", l.Name, l.Id, l.Phone, l.Start, l.End);
                }
            }
            else if (type == "835")
            {
                var p = new X12Parser835(text);
                p.Parse();
                Console.WriteLine("Total {0}", p.TotalAmount);
                foreach (var c in p.Claims)
                {
                    Console.WriteLine("{0} {1} billed {2} paid {3}", c.ControlNumber, c.Status, c.Billed, c.Paid);
                    // A claim's Payments can be null, so an empty sequence is used to let the loop
                    // run zero times.
                    foreach (var pm in c.Payments ?? Enumerable.Empty<X12Parser835.Payment>())
                        Console.WriteLine("  {0} {1} x{2} charged {3} paid {4}", pm.ProcedureCode, pm.ProcedureModifier, pm.Units, pm.Charged, pm.Paid);
                }
            }
        }
    }
}
