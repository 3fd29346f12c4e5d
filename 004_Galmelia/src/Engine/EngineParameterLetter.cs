/*
 * Wraps one character of a parameter string, where the character '0' marks that position as
 * unused.
 */
namespace Galmelia.Engine
{
    public class EngineParameterLetter
    {
        private char m_Letter;

        public EngineParameterLetter(char letter)
        {
            m_Letter = letter;
        }

        public bool IsLetterUsed()
        {
            return (m_Letter != '0');
        }

        public char GetLetter()
        {
            return m_Letter;
        }
    }
}
