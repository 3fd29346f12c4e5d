using System.Collections.Generic;
using VatTaxCalculator;
using Galmelia.Core;

namespace Galmelia.Reporting
{
	/// <summary>
	/// Stad en land zijn wat simpel opgelost.
	/// </summary>
	public class Reporter
	{
		#region variables
		private int m_ReporterId;
		private List<Reporter> m_ChildReporters;
		private string m_Name; 
		public string m_Code;
		private string m_Address;
		private string m_HouseNumber;
		private string m_Zip;
		private string m_City;
		private Country m_Country;
		private string m_Telephone;
		private string m_Fax;
		private string m_Email;
		private string m_RegisterOfCommerce;
		private List<VATNumber> m_VATNumbers = new List<VATNumber>();
		#endregion

		/// <summary>
		/// A reporter starts with no child reporters and no VAT numbers.
		/// </summary>
		public Reporter(int reporterId)
		{
			m_ReporterId = reporterId;
			m_ChildReporters = new List<Reporter>(0);
		}

		public Reporter(int reporterId, List<Reporter> childReporters):this(reporterId)
		{
			// A null child list keeps the empty list made by the other constructor.
			if(childReporters != null)
			{
				m_ChildReporters = childReporters;
			}
		}

		/// <summary>
		/// Childreporters(individual reporters belonging to the company).
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<Reporter> ChildReporters
		{
			// Callers get a read-only view, but it reflects later changes to the list passed to
			// the constructor.
			get { return this.m_ChildReporters.AsReadOnly(); }
		}

		/// <summary>
		/// Vat numbers for this reporter.
		/// </summary>
		public List<VATNumber> VATNumbers
		{
			// The list itself is returned, so callers add VAT numbers to this reporter directly.
			get { return m_VATNumbers; }
		}


		/// <summary>
		/// Reporter id 
		/// </summary>
		public int ID
		{
			get { return m_ReporterId; }
		}

		/// <summary>
		/// Name of the reporter.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// The reporters code / Client code provided by the customer.
		/// </summary>
		public string Code
		{
			get { return m_Code; }
			set { m_Code = value; }
		}

		/// <summary>
		/// Adress of the reporter.
		/// </summary>
		public string Address
		{
			get { return m_Address; }
			set { m_Address = value; }
		}

		/// <summary>
		/// ZIP of the reporter.
		/// </summary>
		public string ZIP
		{
			get { return m_Zip; }
			set { m_Zip = value; }
		}

		/// <summary>
		/// City of the reporter.
		/// </summary>
		public string City
		{
			get { return m_City; }
			set { m_City = value; }
		}

		/// <summary>
		/// Country of the reporter.
		/// </summary>
		public Country Country
		{
			get { return m_Country; }
			set { m_Country = value; }
		}

		/// <summary>
		/// Telephone number of the reporter.
		/// </summary>
		public string Telephone
		{
			get { return m_Telephone; }
			set { m_Telephone = value; }
		}

		/// <summary>
		/// Fax-number of the reporter.
		/// </summary>
		public string Fax
		{
			get { return m_Fax; }
			set { m_Fax = value; }
		}

		/// <summary>
		/// Email of the reporter.
		/// </summary>
		public string Email
		{
			get { return m_Email; }
			set { m_Email = value; }
		}

		public string RegisterOfCommerce
		{
			get { return m_RegisterOfCommerce; }
			set { m_RegisterOfCommerce = value; }
		}

		/// <summary>
		/// House number of the reporter.
		/// </summary>
		public string HouseNumber
		{
			get { return m_HouseNumber; }
			set { m_HouseNumber = value; }
		}

		public VATNumber GetVATNumber(Country country)
		{
			// Returns the first VAT number whose country value equals the given one, or null when
			// there is none; every stored number needs a country.
			for(int i=0; i < m_VATNumbers.Count; i++)
			{
				if(m_VATNumbers[i].VATNrCountry.Value == country.Value)
				{
					return m_VATNumbers[i];
				}
			}
			return null;
		}

	}
}
