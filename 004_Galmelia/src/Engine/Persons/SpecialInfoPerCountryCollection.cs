using System;
using System.Collections;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Holds SpecialInfoPerCountry items without duplicates, where duplicates are judged by Equals.
	/// </summary>
	public class SpecialInfoPerCountryCollection : CollectionBase
	{
		public SpecialInfoPerCountryCollection()
		{
		}
		
		//Add a SpecialInfoPerCountry
		public void Add(SpecialInfoPerCountry aSpecialInfoPerCountry)
		{
			// IndexOf uses Equals, so an item with the same value as one already held is silently
			// skipped.
			if (List.IndexOf(aSpecialInfoPerCountry) == -1)
			{
				List.Add(aSpecialInfoPerCountry);
			}
		}
		
		//Returns the item at position index
        public SpecialInfoPerCountry Item(int index)
        {
            // Index is one-based: Item(1) is the first element, and 0, negatives or past Count
            // return null.
            if (List.Count >= index && index > 0)
                return (SpecialInfoPerCountry)List[index - 1];
            else
                return null;
        }
        
		//Retuns the one-based index of a specfied SpecialInfoPerCountry, as Item expects, or -1
		public int IndexOf(SpecialInfoPerCountry aSpecialInfoPerCountry)
		{
			int index = List.IndexOf(aSpecialInfoPerCountry);
			return index == -1 ? -1 : index + 1;
		}
	}	
}
