/*
 * An interchange that also records which document kind it carries. The constructor copies sender,
 * receiver, production flag and counter into the inherited interchange fields.
 */
using System;

namespace X12N
{
    public class Document : Interchange
    {
        public Document.Types DocumentType = Document.Types.Unknown;

        public Document(Document.Types type, string sender, string receiver, Int64 documentCounter, bool production = false)
        {
            DocumentType = type;
            SenderID = sender;
            ReceiverID = receiver;
            Production = production;
            ControlNumber = documentCounter;
        }

        /// <summary>
        /// Each value is a transaction set code, and FunctionalGroup.AddTransaction writes the
        /// number as text into ST01.
        /// </summary>
        public enum Types
        {
            Unknown = 0,
            ProfessionalClaim = 837,
            EligiblityRequest = 270,
            EligibilityResponse = 271
        };

    }
}
