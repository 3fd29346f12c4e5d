/*
 * Holds a refund for one country and period, with its refund lines shown read-only and a
 * changeable string map of user boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galmelia.Core;

namespace Galmelia.Reporting
{
	public class Refund
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Refund(Country country, Period period, List<RefundLine> refundLines)
		{
			m_Country = country;

			// Only period is checked for null.
			if (period == null)
			{
				throw new ArgumentNullException("period", "period cannot be null");
			}
			m_Period = period;
			// A null line list becomes empty, so Lines never returns null.
			m_RefundLines = refundLines ?? new List<RefundLine>();
			m_UserBoxes = new Dictionary<string, string>();
		}
		
		public ReadOnlyCollection<RefundLine> Lines
		{
			// The wrapper is not a copy, so later changes to the held list still show through.
			get { return m_RefundLines.AsReadOnly(); }
		}
		public Period Period
		{
			get { return m_Period; }
		}
		public Country Country
		{
			get { return m_Country; }
		}
		public Dictionary<string, string> UserBoxes
		{
			// The dictionary itself is returned, so callers edit entries in place.
			get { return m_UserBoxes; }
		}

		private Country m_Country;
		private Period m_Period;
		private List<RefundLine> m_RefundLines;
		private Dictionary<string, string> m_UserBoxes;
	}
}
