/*
 * Plain data holder for one reporting combination: private fields with get/set properties that
 * store and return values unchanged, with no checks or conversions.
 */
using System;
using VatTaxCalculator;

namespace Galmelia.Reporting
{
    /// <summary>
    /// Reporter combination.
    /// </summary>
    public class ReportingCombination
    {
        #region private instances

        /// <summary>
        /// ID and UserID are separate values, and each has its own property.
        /// </summary>
        private int m_ID;
        private int m_UserID;
        private string m_VatCode;
        /// <summary>
        /// Kept as a plain string, unlike the Country type used by Reporter and RefundLine.
        /// </summary>
        private string m_Country;			// May be string.Empty if not appropriate
        private double m_VatRate;			// May be double.MinValue if not appropriate.
        /// <summary>
        /// The invoice and credit combination IDs are stored as two separate integers.
        /// </summary>
        private int m_CombinationIDInvoice;
        private int m_CombinationIDCredit;
        /// <summary>
        /// The two Intrastat flags are separate booleans, and both are false until set.
        /// </summary>
        private bool m_IntrastatIn;
        private bool m_IntrastatOut;
        private int m_IcListing;
        private string m_LineFlowType;
        private int m_IVATTransactionID;
        /// <summary>
        /// Stored as a double, like VATRate.
        /// </summary>
        private double m_DeductibleVAT;
        private int m_GoodType;
        private int m_MainVATCode;
        /// <summary>
        /// Holds DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime m_StartDate;
        private int m_VatRateType;
        private int m_ItemType;
        private int m_VatCodeFlow;
        private string m_ExtraReports;
        private int m_RevisionVATCodeTaxBConvertedToVAT;
        private int m_FixedAsset;
        private int m_RefundVATCode;
        private int m_RefundType;
        private int m_VatCodeForVATUnit;


        #endregion

        #region Public Properties

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        public string VATCode
        {
            get { return m_VatCode; }
            set { m_VatCode = value; }
        }

        /// <summary>
        /// The setter accepts any string, including the empty string noted on the field.
        /// </summary>
        public string Country
        {
            get { return m_Country; }
            set { m_Country = value; }
        }

        /// <summary>
        /// Returns the stored rate as is, so the double.MinValue marker noted on the field reaches
        /// callers unchanged.
        /// </summary>
        public double VATRate
        {
            get { return m_VatRate; }
            set { m_VatRate = value; }
        }

        public int CombinationIDInvoice
        {
            get { return m_CombinationIDInvoice; }
            set { m_CombinationIDInvoice = value; }
        }

        public int CombinationIDCredit
        {
            get { return m_CombinationIDCredit; }
            set { m_CombinationIDCredit = value; }
        }

        public bool IntrastatIn
        {
            get { return m_IntrastatIn; }
            set { m_IntrastatIn = value; }
        }

        public bool IntrastatOut
        {
            get { return m_IntrastatOut; }
            set { m_IntrastatOut = value; }
        }

        public int ICListing
        {
            get { return m_IcListing; }
            set { m_IcListing = value; }
        }

        public string LineFlowType
        {
            get { return m_LineFlowType; }
            set { m_LineFlowType = value; }
        }

        public int IVATTransactionID
        {
            get { return m_IVATTransactionID; }
            set { m_IVATTransactionID = value; }
        }

        public double DeductibleVAT
        {
            get { return m_DeductibleVAT; }
            set { m_DeductibleVAT = value; }
        }

        public int GoodType
        {
            get { return m_GoodType; }
            set { m_GoodType = value; }
        }

        public int MainVATCode
        {
            get { return m_MainVATCode; }
            set { m_MainVATCode = value; }
        }

        public DateTime StartDate
        {
            get { return m_StartDate; }
            set { m_StartDate = value; }
        }

        public int VATRateType
        {
            get { return m_VatRateType; }
            set { m_VatRateType = value; }
        }

        public int ItemType
        {
            get { return m_ItemType; }
            set { m_ItemType = value; }
        }

        public int VATCodeFlow
        {
            get { return m_VatCodeFlow; }
            set { m_VatCodeFlow = value; }
        }

        /// <summary>
        /// A free-form string, returned exactly as it was set.
        /// </summary>
        public string ExtraReports
        {
            get { return m_ExtraReports; }
            set { m_ExtraReports = value; }
        }

        public int RevisionVATCodeTaxBConvertedToVAT
        {
            get { return m_RevisionVATCodeTaxBConvertedToVAT; }
            set { m_RevisionVATCodeTaxBConvertedToVAT = value; }
        }

        public int FixedAsset
        {
            get { return m_FixedAsset; }
            set { m_FixedAsset = value; }
        }

        public int RefundVATCode
        {
            get { return m_RefundVATCode; }
            set { m_RefundVATCode = value; }
        }
        
        /// <summary>
        /// Stored as a plain int with no range check. RefundLine.SetNatureGoodsService takes an int
        /// as well and treats -1 as empty.
        /// </summary>
        public int RefundType
        {
            get { return m_RefundType; }
            set { m_RefundType = value; }
        }
        
        public int VATCodeForVATUnit
        {
            get { return m_VatCodeForVATUnit; }
            set { m_VatCodeForVATUnit = value; }
        }


        #endregion
    }


}
