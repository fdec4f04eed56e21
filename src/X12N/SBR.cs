using System;

namespace X12N
{
    /// <summary>
    /// Builds an SBR segment. The payer responsibility letter goes in SBR01 and the claim filing
    /// type in SBR09.
    /// </summary>
    public class SBR : Segment
    {
        /*
        Code Name
        --------------------
        P Primary -> Commerical
        S Secondary
        T Tertiary
        A Payer Responsibility Sequence Number Code
        B Payer Responsibility Sequence Number Code
        C Payer Responsibility Sequence Number Code
        D Payer Responsibility Sequence Number Code
        E Payer Responsibility Sequence Number Code
        F Payer Responsibility Sequence Number Code
        G Payer Responsibility Sequence Number Code
        H Payer Responsibility Sequence Number Code
         */
        public enum PayerResponsibility
        {
            /// <summary>
            /// Member names are written as the code itself, so renaming a member changes the
            /// output.
            /// </summary>
            P, S, T, A, B, C, D, E, F, G, H
        };

        /*
        Types
        ------------------
        12 Medicare Secondary Payer
        13 Automobile Medical
        14 Disability
        15 Liability Medical
        16 Other
        17 Veteran's Administration
        AM Automobile Medical
        BL Blue Cross/Blue Shield
        CH CHAMPUS
        CI Commercial Insurance Co.
        DS Disability
        FI Federal Employees Program
        HM Health Maintenance Organization
        LM Liability Medical
        MA Medicare Part A
        MB Medicare Part B
        MC Medicaid
        OF Other Federal Program
        TV Title V
        VA Veterans Affairs Plan
        WC Workers Compensation Health Claim
        ZZ Mutually Defined
         */

        public SBR(PayerResponsibility responsibility,
            bool SubscriberIsPatient,
            string claimFillingType = "MC",
            string insuranceGroupNumber = "",
            string insuranceGroupName = "",
            string medicareTypeCode = "")
        : base("SBR", 1, Enum.GetName(typeof(PayerResponsibility), responsibility), 2, SubscriberIsPatient ? "18" : "", 3, insuranceGroupNumber, 4, insuranceGroupName, 5, medicareTypeCode, 9, claimFillingType)
        {
        }
    }

}
