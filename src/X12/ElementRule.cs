namespace X12
{
    /// <summary>
    /// Describes the length and optionality constraints for a single element.
    /// </summary>
    public class ElementRule
    {
        public string Optionality = "M"; // M: Mandatory, O: Optional, X: Not Used, and blank
        public string DataType = "AN";
        public object DefaultValue = null;
        public int MinLength = 1;
        public int MaxLength = 1;

        public SegmentRules SubField = null;
    }
}
