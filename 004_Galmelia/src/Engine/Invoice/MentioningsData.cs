/*
 * Holds one mention of a country: the country, a line number and its text, set once by the
 * constructor and read back through three get-only properties.
 */
using Galmelia.Core;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// Being a struct, a default instance has a null text and a line number of zero.
    /// </summary>
    public struct MentioningsData
    {
        private readonly Country m_MentioningCountry;
        private readonly int m_LineNumber;
        private readonly string m_Text;

        /// <summary>
        /// Arguments are stored as given, without checks, so a null text or any line number is
        /// kept.
        /// </summary>
        public MentioningsData(Country country, int lineNumber ,string text)
        {
            this.m_MentioningCountry = country;
            this.m_LineNumber = lineNumber;
            this.m_Text = text;
            
        }

        public string MentioningText
        {
            get { return m_Text; }
        }

        public Country MentioningCountry
        {
            get { return m_MentioningCountry; }
        }

        public int LineNumber
        {
            get { return m_LineNumber; }
        }


    }
}
