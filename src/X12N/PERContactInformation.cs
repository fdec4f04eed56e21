namespace X12N
{
    public class PERContactInformation : PER
    {
        public enum ContactType
        {
            ED, // editor contact
            EM, // electronic mail
            EX, // telephone extension
            FX, // fax
            TE // telephone
        }

        /// <summary>
        /// Fixed order: telephone, then fax, then email. If the phone is empty while the fax is
        /// given, an empty pair is still written for it; an empty fax or email writes no qualifier.
        /// </summary>
        public PERContactInformation(string contactName, string phone, string fax, string email)
        : base("IC", contactName, "TE", phone, string.IsNullOrEmpty(fax) ? "" : "FX", fax, string.IsNullOrEmpty(email) ? "" : "EM", email)
        {
        }
    }

}
