/*
 * Builds X12 segments as text from per-type rule sets. Each rules class derives from SegmentRules,
 * and its static Create methods pass (element number, value) pairs to Segment<T>. Segment<T> makes
 * a fresh rules object, fills every element from that rule's default, then overwrites the elements
 * named by the given pairs. Each value is converted to text when it is set, by ConvertElement
 * according to the element's data type, and composite elements recurse into the subfield rules
 * attached with SetSubfield. asText then joins the tag and the stored element texts with the
 * rules' element separator, optionally cut to the first LimitedCount elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace X12
{
    /// <summary>
    /// Common view of a built segment: Get and Set use 1-based element numbers, and Set takes
    /// alternating number and value arguments.
    /// </summary>
    public interface ISegment
    {
        SegmentRules Rules { get; }
        object Get(int num);
        void Set(params object[] vals);
        string asText { get; }
    }

    /// <summary>
    /// Non-generic base of the X12N CLM and HL code holders; it has no members of its own.
    /// </summary>
    public class Segment
    {
    }

    /// <summary>
    /// Holds one segment's element texts for the rules type T; the new() constraint lets the
    /// constructor create its own T, so each segment instance gets its own rules object.
    /// </summary>
    public class Segment<T> : ISegment
        where T : SegmentRules, new()
    {
        public static Segment<T> Create(params object[] values)
        {
            return new Segment<T>(values);
        }

        public void TrimRules(int count)
        {
        }

        public SegmentRules Rules { get { return rules_; } }
        private T rules_ = default(T);

        /// <summary>
        /// Element texts, index 0 holding element 1. Values are stored already converted, so each
        /// entry reflects the rule as it was when the value was set.
        /// </summary>
        protected string[] elements_ = null;

        /// <summary>
        /// When set, asText writes only this many leading elements, and null writes all of them. It
        /// must stay between 0 and the element count, or RemoveRange throws.
        /// </summary>
        public int? LimitedCount = null;

        public Segment(params object[] values)
        {
            // The rules object must exist first because the array length and every default come
            // from it.
            rules_ = new T();

            elements_ = new string[rules_.Count];
            // Defaults go in before the caller's pairs, so any element the caller names overrides
            // its default and the unnamed ones keep it.
            for (int i = 1; i <= rules_.Count; i++)
                Set(i, rules_.Rule(i).DefaultValue);

            Set(values);
        }

        /// <summary>
        /// Pads with trailing spaces up to minlength, but only when minlength is above 1, then cuts
        /// to maxlength from the end. For example "AB" with 3/5 becomes "AB " and "ABCDEFG" with
        /// 3/5 becomes "ABCDE"; an empty text with minlength 1 stays empty.
        /// </summary>
        private static string trim(string txt, int minlength, int maxlength)
        {
            if (minlength > 1 && txt.Length < minlength)
                txt += new string(' ', minlength - txt.Length);

            if (txt.Length > maxlength)
                txt = txt.Substring(0, maxlength);
            return txt;
        }

        /// <summary>
        /// Left-pads with zeros to minlength, then keeps only the first maxlength characters, so
        /// overflow drops the low-order digits: "42" with 4/6 becomes "0042", and "1234567" with
        /// 1/5 becomes "12345".
        /// </summary>
        private static string trim_numeric(string txt, int minlength, int maxlength)
        {
            if (txt.Length < minlength)
                txt = new string('0', minlength - txt.Length) + txt;

            if (txt.Length > maxlength)
                txt = txt.Substring(0, maxlength);
            return txt;
        }

        /// <summary>
        /// Reads vals as consecutive pairs of a 1-based element number and a raw value, converting
        /// each value at once with that element's rule. Set(1, "X", 3, 5) fills elements 1 and 3
        /// and leaves the rest unchanged. A later pair for the same number overwrites an earlier
        /// one, and the list needs even length because each value is read at i + 1.
        /// </summary>
        public void Set(params object[] vals)
        {
            for (int i = 0; i < vals.Length; i += 2)
            {
                int num = Convert.ToInt32(vals[i]);
                var val = vals[i + 1];

                elements_[num - 1] = ConvertElement(val, rules_.Rule(num));
            }
        }

        /// <summary>
        /// Turns one value into text by the rule's data type. An unrecognised type, and any type
        /// not starting with "N", falls through to plain text trimming, where an empty value stays
        /// empty. Numbers are written with a period decimal, whatever the current culture.
        /// </summary>
        public static string ConvertElement(Object value, ElementRule et)
        {
            string txt = "";

            // Composite element: the value must be an object array, and each item is converted
            // with the subfield rule at its own 1-based position, then joined with the subfield
            // separator. A non-array value, null included, leaves the element empty.
            if (et.DataType == "SUB")
            {
                var arr = value as object[];
                if (arr != null)
                {
                    var items = new List<String>();

                    for (int i = 0; i < arr.Length; i++)
                        items.Add(ConvertElement(arr[i], et.SubField.Rule(i + 1)));

                    txt = String.Join("" + et.SubField.SubelementSeparator, items.ToArray());
                }
            }
            else if (et.DataType == "AN")
            {
                txt = Convert.ToString(value);
                txt = trim(txt, et.MinLength, et.MaxLength);
            }
            else if (et.DataType == "DT")
            {
                // A null value means today's date. Only lengths 6 and 8 produce text, with a
                // two-digit or a four-digit year; any other MaxLength leaves the element empty.
                var dt = value == null ? DateTime.Today : Convert.ToDateTime(value);
                
                if (et.MaxLength == 6)
                {
                    txt = dt.ToString("yyMMdd");
                }
                else if (et.MaxLength == 8)
                {
                    txt = dt.ToString("yyyyMMdd");
                }
            }
            else if (et.DataType == "TM")
            {
                // A null value, or any type other than TimeSpan or DateTime, yields midnight, so
                // length 4 gives "0000".
                var tm = TimeSpan.Zero;
                if (value != null)
                {
                    if (value.GetType() == typeof(TimeSpan))
                    {
                        tm = (TimeSpan)value;
                    }
                    else if (value.GetType() == typeof(DateTime))
                    {
                        tm = ((DateTime)value).TimeOfDay;
                    }
                }
                

                // hh is the hour part of the span, so a TimeSpan longer than a day loses its days.
                // A DateTime at 14:05:30 gives "1405" for length 4 and "140530" for length 6;
                // other lengths leave the element empty.
                if (et.MaxLength == 4)
                {
                    txt = tm.ToString("hhmm");
                }
                else if (et.MaxLength == 6)
                {
                    txt = tm.ToString("hhmmss");
                }
            }
            else if (et.DataType.StartsWith("N"))
            {
                // Branch order matters: types starting with N are matched only here, after AN has
                // already been taken. Commas and periods are dropped and the digits kept, so 12.5
                // becomes "125" whichever decimal mark the culture uses; null becomes "0" and is
                // then zero-padded.
                txt = value == null ? "0" : Convert.ToString(value).Replace(",", "").Replace(".", "");
                txt = trim_numeric(txt, et.MinLength, et.MaxLength);
            }
            else if (et.DataType == "R")
            {
                // Invariant culture keeps the decimal point a period, so 123.45f gives "123.45".
                // Unlike the N branch the point is kept, while zero padding and cutting still
                // apply.
                txt = value == null ? "0" : Convert.ToString(value, CultureInfo.InvariantCulture);
                txt = trim_numeric(txt, et.MinLength, et.MaxLength);
            }
            else
            {
                // ID types, and any other type not matched above, land here. Null and empty values
                // stay empty without padding, and an enum is written by its name, so AcceptCode.A
                // becomes "A".
                txt = value == null ? "" : Convert.ToString(value);
                if (txt != "")
                    txt = trim(txt, et.MinLength, et.MaxLength);
            }
            return txt;
        }

        /// <summary>
        /// Returns the stored text for a 1-based element number; 0 or a number past the element
        /// count throws IndexOutOfRangeException.
        /// </summary>
        public object Get(int num)
        {
            return elements_[num - 1];
        }

        public string asText
        {
            get
            {
                // Writes the tag, one separator, then the elements joined by the separator. Empty
                // trailing elements still produce separators, and no segment terminator is added.
                // With LimitedCount 3 only elements 1 to 3 are joined, and with 0 the text is the
                // tag and one separator.
                string txt = rules_.Tag;
                txt += rules_.ElementSeparator;
                if (LimitedCount == null)
                    txt += String.Join("" + rules_.ElementSeparator, elements_);
                else
                {
                    var limited = new List<string>(elements_);
                    // Removes everything after the first LimitedCount entries from a copy, so
                    // elements_ itself stays whole.
                    limited.RemoveRange(LimitedCount.Value, elements_.Length - LimitedCount.Value);
                    txt += String.Join("" + rules_.ElementSeparator, limited.ToArray());
                }

                return txt;
            }
        }
    }

    /// <summary>
    /// Has no Create method, so values come from rule defaults or from pairs passed directly to
    /// Segment&lt;BHT&gt;.
    /// </summary>
    public class BHT : SegmentRules
    {
        public BHT()
            : base("BHT", new string[] { 
                "ID-1005,4/4,0019",
                "ID-353,2/2,00",
                "AN,1/50",
                "DT,8",
                "TM,6",
                "ID-640,2/2,CH"
            })
        {
        }
    }

    public class LineNumber : SegmentRules
    {
        /// <summary>
        /// The number goes in as text and passes through the N branch of ConvertElement, which
        /// strips separators and zero-pads to the rule's minimum.
        /// </summary>
        public static ISegment Create(int num)
        {
            return new Segment<LineNumber>(1, num.ToString());
        }

        public LineNumber()
            : base("LX", new string[] { 
                "N0,1/6",
                })
        {
        }
    }

    public class AMT : SegmentRules
    {
        /// <summary>
        /// The float amount is converted by the R branch with invariant culture; element 3 is not
        /// passed and keeps its default.
        /// </summary>
        public static ISegment Create(string code, float amount)
        {
            return new Segment<AMT>(1, code, 2, amount);
        }

        public AMT()
            : base("AMT", new string[] { 
                "AN,1/3",
                "R,1/18",
                "AN,1/1",
                })
        {
        }
    }

    public class NM1 : SegmentRules
    {
        /// <summary>
        /// Shared builder for the NM1 variants. T is the subclass the segment is typed as, and it
        /// uses the NM1 rules its parameterless constructor inherits. When Person is false, the
        /// entity type is "2" and first name, middle name and prefix are blanked, but suffix is
        /// still written.
        /// </summary>
        public static ISegment Create<T>(string EntityCode, bool Person, string name, string firstname, string middlename, string prefix, string suffix, string IdType, string Id)
            where T : NM1, new()
        {
            return new Segment<T>(
                1, EntityCode,
                2, Person ? "1" : "2",
                3, name,
                4, Person ? firstname : "",
                5, Person ? middlename : "",
                6, Person ? prefix : "",
                7, suffix,
                8, IdType,
                9, Id);
        }

        public NM1()
            : base("NM1", new string[] { 
                "ID-98,2/3",
                "ID-1065,1/1",
                "AN,1/60",
                "AN,0/35",
                "AN,0/25",
                "AN,0/10",
                "AN,0/10",
                "ID-66,1/2",
                "AN,2/80"
                })
        {
        }
    }

    public class SubmitterName : NM1
    {
        public static ISegment Create(bool Person, string Name, string firstName, string MiddleName, string ETIN)
        {
            // Fixes entity code "41" and ID qualifier "46"; prefix and suffix are always empty.
            return NM1.Create<SubmitterName>("41", Person, Name, firstName, MiddleName, "", "", "46", ETIN);
        }

        public SubmitterName() { }
    }

    public class ReceiverName : NM1
    {
        public static ISegment Create(string Name, string ETIN)
        {
            // Always a non-person, so only Name and ETIN reach the output beside the fixed codes.
            return NM1.Create<ReceiverName>("40", false, Name, "", "", "", "", "46", ETIN);
        }

        public ReceiverName() { }
    }

    public class PayerName : NM1
    {
        public static ISegment Create(string Name, string ETIN)
        {
            // Same shape as ReceiverName but with entity code "PR" and qualifier "PI".
            return NM1.Create<PayerName>("PR", false, Name, "", "", "", "", "PI", ETIN);
        }

        public PayerName() { }
    }

    public class PER : SegmentRules
    {
        /// <summary>
        /// Places three qualifier and value pairs in elements 3-4, 5-6 and 7-8; T is the PER
        /// subclass the segment is typed as.
        /// </summary>
        public static ISegment Create<T>(string Code, string name, string type1, string value1, string type2, string value2, string type3, string value3)
            where T : PER, new()
        {
            return new Segment<T>(
                1, Code,
                2, name,
                3, type1, 4, value1,
                5, type2, 6, value2,
                7, type3, 8, value3
                );
        }

        public PER()
            : base("PER", new string[]{
                "ID-366,2/2",
                "AN,1/60",
                "ID-365,2/2",
                "AN,1/256",

                "ID-365,2/2",
                "AN,1/256",
                "ID-365,2/2",
                "AN,1/256" })
        {
        }
    }

    public class ContactInfo : PER
    {
        public enum ContactType
        {
            ED, // Electronic Data Interchange Access Number
            EM, // electronic Mail
            EX, // Extension Number
            FX, // Fax
            TE, // Telephone
        }

        /// <summary>
        /// The contact function code is fixed to "IC", and unlike fax and e-mail the telephone
        /// qualifier is written even when phone is empty.
        /// </summary>
        public static ISegment Create(string contactName, string phone, string fax, string email)
        {
            // The contact slots are written in a fixed order: telephone, then fax, then e-mail. An
            // empty fax or e-mail leaves its slot's qualifier empty too.
            return PER.Create<ContactInfo>("IC", contactName, "TE", phone, String.IsNullOrEmpty(fax) ? "" : "FX", fax, String.IsNullOrEmpty(email) ? "" : "EM", email);
        }

        public ContactInfo()
        {
        }
    }

    #region BILLING PROVIDER

    /// <summary>
    /// Hierarchy level rules; the subclasses below fix level codes through element defaults.
    /// </summary>
    public class HL : SegmentRules
    {
        public HL()
            : base("HL", new string[] { 
                "AN,1/12",
                "AN,0/12",
                "ID-735,1/2",
                "ID-736,1/1"
                })
        {
        }
    }

    public class BillingHierarchial : HL
    {
        public BillingHierarchial()
        {
            // SetDefault runs after the HL base constructor has built the rules, and Segment<T>
            // reads defaults only after new T() returns, so these values are the ones copied into
            // elements 3 and 4 unless a pair overrides them.
            SetDefault(3, "20");
            SetDefault(4, "1");
        }
    }

    public class BillingProvider : NM1
    {
        public static ISegment Create(string name, string NPI)
        {
            // Non-person entity "85" with ID qualifier "XX" carrying the NPI.
            return NM1.Create<BillingProvider>("85", false, name, "", "", "", "", "XX", NPI);
        }

        public BillingProvider() { }
    }

    public class REF : SegmentRules
    {
        public REF()
            : base("REF", new string[] { 
                "AN,2",
                "AN,9/50"
                })
        {
        }
        /// <summary>
        /// Type goes to element 1 and ID to element 2, both through the AN branch with that rule's
        /// padding and cut.
        /// </summary>
        public static ISegment Create(string type, string ID)
        {
            return new Segment<REF>(1, type, 2, ID);
        }
    }

    public class PRV : SegmentRules
    {
        public PRV()
            : base("PRV", new string[] { 
                "AN,1/3,BI",
                "AN,2/3,PXC",
                "AN,1/50"
                })
        {
        }
        
        public static ISegment Create(string code, string qualifier, string taxonomyCode)
        {
            // All three elements are passed, so any default the PRV rules carry is replaced.
            return new Segment<PRV>(1, code, 2, qualifier, 3, taxonomyCode);
        }
    }

    public class N3 : SegmentRules
    {
        /// <summary>
        /// T is the address subclass the segment is typed as; both lines go through the AN branch.
        /// </summary>
        public static ISegment Create<T>(string address1, string address2)
            where T : N3, new()
        {
            return new Segment<T>(1, address1, 2, address2);
        }

        public N3()
            : base("N3", new string[] { 
                "AN,1/55",
                "AN,1/55"
                })
        {
        }
    }

    public class N4 : SegmentRules
    {
        public static ISegment Create<T>(string city, string state, string zip)
            where T : N4, new()
        {
            // Hyphens are removed from the ZIP first, so "12345-6789" becomes "123456789"; zip
            // must not be null or Replace throws.
            return new Segment<T>(1, city, 2, state, 3, zip.Replace("-", ""));
        }

        public N4()
            : base("N4", new string[] { 
                "AN,2/30",
                "ID-156,2/2",
                "ID-116,3/15"
                })
        {
        }
    }

    public class BillingProviderAddress : N3
    {
        public BillingProviderAddress() { }
    }

    public class BillingProviderCityStateZip : N4
    {
        public BillingProviderCityStateZip() { }
    }
    #endregion

    #region SUBSCRIBER INFORMATION

    public class SubscriberHierarchial : HL
    {
        public SubscriberHierarchial()
        {
            // Unlike the billing level, element 2 also gets a default here; the same ordering
            // applies, so these are in place before Segment<T> copies defaults.
            SetDefault(2, "1");
            SetDefault(3, "22");
            SetDefault(4, "0");
        }
    }

    public class SubscriberInformation : SegmentRules
    {
        public enum PayerResponsibility
        {
            P, //  Primary
            S, //  Secondary
            T, //  Tertiary
            A, //  Payer Responsibility Sequence Number A
            B, //  Payer Responsibility Sequence Number B
            C, //  Payer Responsibility Sequence Number C
            D, //  Payer Responsibility Sequence Number D
            E, //  Payer Responsibility Sequence Number E
            F, //  Payer Responsibility Sequence Number F
            G, //  Payer Responsibility Sequence Number G
            H, //  Payer Responsibility Sequence Number H
        }

        /// <summary>
        /// The char becomes a one-character string, and element 2 is "18" only when the subscriber
        /// is the patient, empty otherwise. Elements 6 to 8 are not passed and keep their defaults,
        /// and element 9 comes from claimFillingType, "MC" unless given.
        /// </summary>
        public static ISegment Create(char payerResponsibility, bool SubscriberIsPatient, string insuranceGroupNumber, string insuranceGroupName, string medicareTypeCode, string claimFillingType = "MC")
        {
            return new Segment<SubscriberInformation>(
                1, "" + payerResponsibility,
                2, SubscriberIsPatient ? "18" : "",
                3, insuranceGroupNumber,
                4, insuranceGroupName,
                5, medicareTypeCode,
                9, claimFillingType);
        }

        public SubscriberInformation()
            : base("SBR", new string[] { 
                "ID-1138,1/1",
                "ID-1069,2/2",
                "AN,0/50",
                "AN,0/60",
                "ID-1336,1/3",
                "AN,1/1,",
                "AN,1/1,",
                "AN,0/2,",
                "ID-1032,1/2",
                })
        {
        }
    }

    public class SubscriberName : NM1
    {
        public static ISegment Create(string lastname, string firstname, string middlename, string insuranceNo)
        {
            return NM1.Create<SubscriberName>("IL", true, lastname, firstname, middlename, "", "", "MI", insuranceNo);
        }
        public SubscriberName() { }
    }

    public class SubscriberAddress : N3
    {
        public SubscriberAddress() { }
    }

    public class SubscriberCityStateZip : N4
    {
        public SubscriberCityStateZip() { }
    }

    public class Demographics : SegmentRules
    {
        public static ISegment Create(DateTime birthdate, string gender)
        {
            // The birth date is formatted here because element 2 is an AN rule, which would
            // otherwise write the culture-dependent DateTime text; element 1 keeps its default.
            return new Segment<Demographics>(2, birthdate.ToString("yyyyMMdd"), 3, gender);
        }
        public Demographics()
            : base("DMG", new string[] { 
                "ID-1250,2/3,D8",
                "AN,1/35",
                "ID-1068,1/1"
            })
        {
        }
    }

    #endregion

    public class CLM : SegmentRules
    {
        public enum Type
        {
            Original = 1,
            Replacement = 7,
            Void = 8,
        }

        public enum AcceptCode
        {
            A,
            B,
            C,
        }

        /// <summary>
        /// Amount is formatted with invariant culture before the R branch sees it. Element 5 is a
        /// composite of place, "B" and the numeric claim type, so Replacement gives "7"; element 7
        /// gets the AcceptCode name through the fallback branch.
        /// </summary>
        public static ISegment Create(string uid, float amount, string place, Type type, AcceptCode code)
        {
            return new Segment<CLM>(
                1, uid,
                2, amount.ToString(CultureInfo.InvariantCulture),
                5, new object[] { place, "B" , ((int)type).ToString() },
                7, code
             );
        }

        /// <summary>
        /// Rules for the three parts of CLM element 5, looked up by position in ConvertElement's
        /// SUB branch.
        /// </summary>
        public class SubElement5 : SegmentRules
        {
            public SubElement5()
                : base("", new string[] { 
                    "AN,1/2",
                    "AN,1/2",
                    "AN,1,1",
                })
            {
            }
        }

        public CLM()
            : base("CLM", new string[] { 
                "AN,1/38",
                "R,1/18",
                "AN,0",
                "AN,0",
                "SUB",
                "ID-1073,1,Y",
                "ID-1359,1",
                "ID-1073,1,Y",
                "ID-1363,1,Y",
                "ID-1351,1,P",
                })
        {
            // Attaches the composite rules to element 5; without them the SUB branch has no
            // subfield rules to look up.
            SetSubfield(5, new SubElement5());
        }
    }

    public class CRC : SegmentRules
    {
        public CRC()
            : base("CRC", new string[] { 
                "AN,2",
                "AN,1",
                "AN,0/2",
                })
        {
        }

        public static ISegment Create(string code, string response, string i1, string i2 = "", string i3 = "", string i4 = "")
        {
            return new Segment<CRC>(1, code, 2, response, 3, i1);
        }
    }

    public class HIDiagnosis : SegmentRules
    {
        public enum CodeType
        {
            ICD10,
            ICD9,
        }

        public static ISegment Create(CodeType type, params string[] codes)
        {
            var seg = new Segment<HIDiagnosis>();
            // Only the first twelve codes are set, so the limit is at most twelve.
            seg.LimitedCount = Math.Min(codes.Length, 12);

            // Codes past the twelfth are skipped, matching the twelve composites and the limit set
            // above.
            for (int i = 0; i < codes.Length && i < 12; i++)
            {
                // Periods and outer spaces are removed, so " A12.3 " becomes "A123".
                var code = codes[i].Replace(".", "").Trim();
                var t = type == CodeType.ICD10 ? "AB" : "B";
                // The qualifier is "AB" for ICD10 or "B" for ICD9, followed by "K" for the first
                // code and "F" for the rest: three ICD10 codes give ABK, ABF, ABF.
                t += i == 0 ? "K" : "F";
                // The pair is passed as one object array, which the SUB branch splits over the
                // HISubElement rules.
                seg.Set(i + 1, new object[] { t, code });
            }

            return seg;
        }

        public class HISubElement : SegmentRules
        {
            public HISubElement()
                : base("", new string[] { 
                    "AN,0/3",
                    "AN,0/30",
                })
            {
            }
        }

        public HIDiagnosis()
            : base("HI", new string[] { 
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                "SUB",
                })
        {
            // Each of the twelve composites gets its own HISubElement rules, so any of them can
            // take a qualifier and code pair.
            for (int i = 1; i <= 12; i++)
                SetSubfield(i, new HISubElement());
        }
    }

    public class ProfessionalService : SegmentRules
    {
        /// <summary>
        /// Modifiers are split on comma, space or semicolon with empties dropped, so "25, 59" adds
        /// 25 and 59 after the qualifier and procedure code in composite 1; modifiers must not be
        /// null. Without pointers, element 7 points at diagnosis 1. Units go through the N branch
        /// and amount through the R branch.
        /// </summary>
        public static ISegment Create(string ServiceQualifier, string procCode, int units, string modifiers, float amount, string placeOfServices = "99", object[] diagnosisPointers = null)
        {
            var mods = modifiers.Trim().Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);

            var lst = new List<object>();
            lst.AddRange(new object[] { ServiceQualifier, procCode });
            if (mods.Length > 0) lst.AddRange(mods);

            if (diagnosisPointers == null) diagnosisPointers = new object[] { 1 };

            return new Segment<ProfessionalService>(
                1, lst.ToArray(),
                2, amount,
                3, "UN",
                4, units.ToString(),
                5, placeOfServices,
                7, diagnosisPointers);
        }

        /// <summary>
        /// Looked up by position for the items of composite 1, which Create fills with qualifier,
        /// procedure code and then modifiers.
        /// </summary>
        public class MedicalProcedure : SegmentRules
        {
            public MedicalProcedure()
                : base("", new string[] {
                    "AN,2/2",
                    "AN,1/48",
                    "AN,0/2",
                    "AN,0/2",
                    "AN,0/2",
                    "AN,0/2",
                    "AN,0",
                    "AN,0"
                })
            {
            }
        }

        /// <summary>
        /// Rules for the diagnosis pointers in composite 7, one per position.
        /// </summary>
        public class DiagnosisCode : SegmentRules
        {
            public DiagnosisCode()
                : base("", new string[] { 
                    "AN,1/2",
                    "AN,1/2",
                    "AN,1/2",
                    "AN,1/2"
                })
            {
            }
        }

        public ProfessionalService()
            : base("SV1", new string[] {
                "SUB",
                "R,1/18",
                "AN,2/2,UN",
                "N0,1/9",
                "AN,1/2,99",
                "AN,0/2",
                "SUB"
                })
        {
            // Both composites need their subfield rules before Segment<T> converts defaults or
            // values for elements 1 and 7.
            SetSubfield(1, new MedicalProcedure());
            SetSubfield(7, new DiagnosisCode()); 
        }
    }

    public class DTP : SegmentRules
    {
        public enum Format
        {
            D8,
            RD8,
        }

        public DTP()
            : base("DTP", new string[] { 
                "AN,3/3",
                "AN,2/3",
                "AN,1/35",
                })
        {
        }

        /// <summary>
        /// D8 writes dates[0] as yyyyMMdd and ignores further dates. RD8 writes two dates joined by
        /// a hyphen and needs at least two, and an empty dates array throws for either format. The
        /// enum's name becomes element 2.
        /// </summary>
        public static ISegment Create(string code, Format format, params DateTime[] dates)
        {
            string date = dates[0].ToString("yyyyMMdd");
            if(format == Format.RD8)
                date += "-" + dates[1].ToString("yyyyMMdd");

            return new Segment<DTP>(1, code, 2, format.ToString(), 3, date);
        }
    }
}
