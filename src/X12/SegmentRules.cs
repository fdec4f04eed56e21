/*
 * Parses a segment's element specs into ElementRule objects and holds the tag with its separator
 * and terminator characters. Each spec reads "type,min/max,default", with the later parts
 * optional. For example, "ID-101,2/2,00" gives DataType "ID-101", both lengths 2 and default "00".
 * Element numbers given to Rule and to the setters are one-based, matching positions after the
 * tag.
 */
using System;
using System.Linq;

namespace X12
{
    public abstract class SegmentRules
    {
        private String tag_  = null;
        private ElementRule[] rules_ = null;

        /// <summary>
        /// Envelop.asText reads SegmentTerminator through each segment's Rules to end that segment.
        /// </summary>
        public Char ElementSeparator = '*';
        public Char SegmentTerminator = '~';
        public Char SubelementSeparator = ':';
        public int Count
        {
            get { return rules_.Length; }
        }
        /// <summary>
        /// One-based: Rule(1) returns the first spec's rule, and 0 or any number above Count
        /// throws.
        /// </summary>
        public ElementRule Rule(int num)
        {
            return rules_[num - 1];
        }
        
        public String Tag 
        { 
            get { return tag_; }
        }

        public SegmentRules(String tag, params String[] specs)
        {
            tag_ = tag;
            rules_ = new ElementRule[specs.Length];
            for (int i = 0; i < specs.Length; i++)
            {
                rules_[i] = new ElementRule();
                // Comma, space and semicolon all split a spec into parts.
                String[] parts = specs[i].Split(new Char[] { ',', ' ', ';'});
                if (parts.Length > 0)
                {
                    rules_[i].DataType = parts[0].Trim();
                }
                if (parts.Length > 1)
                {
                    // "2/15" gives lengths 2 and 15, while a single "5" sets both to 5 because
                    // First and Last are the same piece; non-numeric text throws.
                    String[] range = parts[1].Trim().Split(new Char[] { '/' });
                    if (range.Length > 0)
                    {
                        rules_[i].MinLength = Convert.ToInt32(range.First());
                        rules_[i].MaxLength = Convert.ToInt32(range.Last());
                    }
                }
                if (parts.Length > 2)
                {
                    // The default is stored as the raw text of the third part, and any parts after
                    // it are ignored.
                    rules_[i].DefaultValue = parts[2];
                }
            }
        }

        /// <summary>
        /// These setters also take one-based element numbers and overwrite what the spec set.
        /// </summary>
        public void SetSubfield(int num, SegmentRules r)
        {
            rules_[num-1].SubField = r;
        }

        public void SetDefault(int num, Object value)
        {
            rules_[num-1].DefaultValue = value;
        }

        public void SetOptionality(int num, String option)
        {
            rules_[num-1].Optionality = option;
        }
        
    }
}
