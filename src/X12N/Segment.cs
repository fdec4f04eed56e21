/*
 * Holds a tag and a one-based list of element values that builders fill through Set and ToText
 * writes out. Set takes position/value pairs and pads any gaps with empty elements. It then drops
 * trailing empty elements, so unused trailing positions never reach the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace X12N
{
    public class Segment
    {
        private string tag_;
        private List<string> values_ = new List<string>();

        public Segment(string tag, params object[] vals)
        {
            tag_ = tag;
            Set(vals);
        }

        public string Tag
        {
            get { return tag_; }
        }

        /// <summary>
        /// Zero-based, unlike Set: Value(0) returns what Set(1, …) stored.
        /// </summary>
        public String Value(int index)
        {
            return values_[index];
        }

        public Int32 Count
        {
            get { return values_.Count; }
        }

        public void Set(params object[] vals)
        {
            // Arguments come in index/value pairs, and an odd count throws on the missing value.
            for (int i = 0; i < vals.Length; i += 2)
            {
                int index = Convert.ToInt32(vals[i]);
                // Setting position 5 on an empty list first adds five empty strings, then
                // overwrites the fifth.
                while (index > values_.Count)
                    values_.Add("");
                values_[index - 1] = Convert.ToString(vals[i + 1]);
            }
            // Runs after every call, so emptying the last element shortens the segment.
            while (values_.Count > 0 && values_.Last() == "")
            {
                values_.RemoveAt(values_.Count - 1);
            }
        }

        public string ToText(char elementSeparator)
        {
            // With no values, the text is the tag followed by a single separator.
            string result = Tag;
            result += elementSeparator;
            result += String.Join(elementSeparator + "", values_);
            return result;
        }
    }
}
