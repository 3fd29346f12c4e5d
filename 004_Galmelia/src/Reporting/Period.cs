using System;
namespace Galmelia.Reporting
{
	/// <summary>
	/// Fixed date range: both dates are set only in the constructor, and no setters exist.
	/// </summary>
	public class Period
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Period(DateTime startDate, DateTime endDate)
		{
			m_StartDate = startDate;
			m_EndDate = endDate;
		}
		/// <summary>
		/// Returns the start date for the current period.
		/// </summary>
		public DateTime StartDate
		{
			get { return m_StartDate; }
		}
		/// <summary>
		/// Returns the end date for the currend period.
		/// </summary>
		public DateTime EndDate
		{
			get { return m_EndDate; }
		}

		private DateTime m_StartDate;
		private DateTime m_EndDate;
	}
}
