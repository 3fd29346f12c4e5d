using System;
using Galmelia.Core;

namespace Galmelia.Reporting
{
	/// <summary>
	/// An specified line on a Refund declaration.
	/// </summary>
	public class RefundLine
	{
		#region private instances

		/// <summary>
		/// Plain data holder for one refund line; every field may stay null or zero until set, and
		/// the formatter and serializer read them as they are.
		/// </summary>
		private string m_SupplierName;
		private string m_SupplierAddress;
		private Country m_SupplierCountry;
		private VATNumber m_SupplierVATNumber;
		private DateTime m_InvoiceDate;
		private string m_InvoiceNumber;
		private double m_TaxableBasis;
		private double m_Vat;
		private double m_VatDeductible;
		private Currency m_Currency;
		private double m_PercentageDeduction;
		private string m_VatCode;
		private string m_SupplierInvoiceNumber;
		private string m_Description;
		private string m_NatureGoodsService;
		#endregion

		public string SupplierName
		{
			get { return m_SupplierName; }
			set { m_SupplierName = value; }
		}

		public string SupplierAddress
		{
			get { return m_SupplierAddress; }
			set { m_SupplierAddress = value; }
		}

		public Country SupplierCountry
		{
			get { return m_SupplierCountry; }
			set { m_SupplierCountry = value; }
		}

		public VATNumber SupplierVATNumber
		{
			get { return m_SupplierVATNumber; }
			set { m_SupplierVATNumber = value; }
		}

		public DateTime InvoiceDate
		{
			get { return m_InvoiceDate; }
			set { m_InvoiceDate = value; }
		}

		public string InvoiceNumber
		{
			get { return m_InvoiceNumber; }
			set { m_InvoiceNumber = value; }
		}

		public double TaxableBasis
		{
			get { return m_TaxableBasis; }
			set { m_TaxableBasis = value; }
		}

		public double VAT
		{
			get { return m_Vat; }
			set { m_Vat = value; }
		}

		public double VATDeductible
		{
			get { return m_VatDeductible; }
			set { m_VatDeductible = value; }
		}

		public Currency Currency
		{
			get { return m_Currency; }
			set { m_Currency = value; }
		}

		public double PercentageDeduction
		{
			get { return m_PercentageDeduction; }
			set { m_PercentageDeduction = value; }
		}

		public string VATCode
		{
			get { return m_VatCode; }
			set { m_VatCode = value; }
		}

		public string SupplierInvoiceNumber
		{
			get { return m_SupplierInvoiceNumber; }
			set { m_SupplierInvoiceNumber = value; }
		}

		public string Description
		{
			get { return m_Description; }
			set { m_Description = value; }
		}

		public string NatureGoodsService
		{
			get { return m_NatureGoodsService; }
			set { m_NatureGoodsService = value; }
		}

		/// <summary>
		/// Zet de omschrijving van de nature van het goed voor de box (netherlands).
		/// </summary>
		/// <param name="refundType">
		/// <para>
		/// 1. Levering van goederen of (besloten) vastgoedbeleggings instelling.
		/// </para>
		/// <para>
		/// 2. Levering van diensten
		/// </para>
		/// <para>
		/// 3. Invoer van goederen als bedoeld in artikel 7 sub a
		/// </para>
		/// <para>
		/// 4. Invoer van goederen als bedoeld in artikel 7 sub b 
		/// </para>
		/// <para>
		/// 9. Derden verleggingsomzetten (verwerving en daarop volgende binnenlandse levering).
		/// </para>
		/// </param>
		public void SetNatureGoodsService(int refundType)
		{
			// A refund type of -1 means no nature applies, so the box is written empty instead of
			// as the text "-1".
			if(refundType == -1)
			{
				m_NatureGoodsService = string.Empty;
				return;
			}
			// Any other value is stored as its decimal text, for example 2 becomes "2"; no range
			// check is made here.
			m_NatureGoodsService = refundType.ToString();
		}
	}
}
