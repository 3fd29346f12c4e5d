/*
 * Mutable holder for a US state, a nexus type, an ID, a name and three address lines. The
 * two-argument constructor sets only the state and the type, and the parameterless one sets
 * nothing. Other fields keep their defaults until assigned through the properties, which read and
 * write their backing fields directly with no validation.
 */
using Galmelia.Core;
using Galmelia.Engine.Persons.Enums;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Summary description for Nexus.
	/// </summary>
	public class InfoNexus
	{
		private USState fUSState;
		private string fNexusID;
		private NexusTypeValue fNexusTypeValue;
		private string fName;
		private string fAddress1;
		private string fAddress2;
		private string fAddress3;

		public InfoNexus()
		{		
		}

		public InfoNexus( USState aUSState, NexusTypeValue aNexusTypeValue)
		{
			fUSState = aUSState;
			fNexusTypeValue = aNexusTypeValue;
		}


	#region Properties
		public USState USState
		{
			get{return fUSState;}
			set{fUSState = value;}
		}

		public string NexusID
		{
			get{return fNexusID;}
			set{fNexusID = value;}
		}
		
		public NexusTypeValue NexusTypeValue
		{
			get{return fNexusTypeValue;}
			set{fNexusTypeValue = value;}
		}
		public string  Name
		{
			get{return fName;}
			set{fName = value;}
		}

		public string Address1
		{
			get{return fAddress1;}
			set{fAddress1 = value;}
		}
		
		public string Address2
		{
			get{return fAddress2;}
			set{fAddress2 = value;}
		}

		public string Address3
		{
			get{return fAddress3;}
			set{fAddress3 = value;}
		}
	#endregion

	}
}
