/*
 * Holds a parameter string as one letter object per character, addressed by 1-based positions. A
 * '0' character marks a position as unused, and an unused or out-of-range position reads back as
 * '0', so any comparison with a real letter is false. IsOptionAvailable decides from the parameter
 * type and from letters at fixed positions whether an option number applies. GetNumberOfLetters
 * gives a fixed count per type and does not look at the stored string's length.
 */
using System;
using System.Collections.Generic;

namespace Galmelia.Engine
{
    public class EngineParameter
    {
        private string m_Parameter;
        private int m_ParameterType;

        private List<EngineParameterLetter> m_Letters;

        public EngineParameter(string parameter, int parameterType)
        {
            m_Parameter = parameter;
            m_ParameterType = parameterType;
            // Letters are built once here, so m_Letters always matches the string passed to the
            // constructor.
            ProcessLetters();
        }

        private void ProcessLetters()
        {
            m_Letters = new List<EngineParameterLetter>();
            // Runs from 1 to Length and reads character i - 1, so m_Letters[0] holds the first
            // character and positions stay 1-based for callers.
            for (int i = 1; i <= m_Parameter.Length; i++)
            {
                EngineParameterLetter engineParameterLetter = new EngineParameterLetter(m_Parameter[i - 1]);
                m_Letters.Add(engineParameterLetter);
            }
        }

        /// <summary>
        /// An index past the end returns false instead of throwing, so short strings read as if
        /// padded with unused letters.
        /// </summary>
        public bool IsLetterUsed(int index)
        {
            if (index <= m_Letters.Count)
            {
                EngineParameterLetter engineParameterLetter = m_Letters[index - 1];
                return engineParameterLetter.IsLetterUsed();
            }
            return false;
        }

        public bool IsOptionAvailable(int index)
        {
            // Example: type 1 with parameter "AAB" makes option 3 true, because letters 1 and 2
            // are both 'A', and option 4 false, because letter 3 is 'B'. An unknown type always
            // gives false.
            switch (m_ParameterType)
            {
                case 1:
                    switch (index)
                    {
                        case 1:
                            return true;
                        case 2:
                            return  GetLetter(1) == 'A' || GetLetter(1) == 'C';
                        case 3:
                            return GetLetter(1) == 'A' && GetLetter(2) == 'A';
                        case 4:
                            return GetLetter(1) == 'A' && GetLetter(2) == 'A' && GetLetter(3) == 'A';
                        case 5:
                            return GetLetter(1) == 'B';
                    }
                    return false;
                case 2:
                    switch (index)
                    {
                        case 1:
                            return true;
                        case 2:
                            return GetLetter(1) == 'A';
                        case 3:
                            return GetLetter(1) == 'C';	
                        case 4:
                            return GetLetter(1) == 'E';	
                        case 5:
                            return GetLetter(1) == 'F';
                        case 6:
                            return  GetLetter(2) == 'A';
                        case 7:
                            return GetLetter(3) == 'A';
                        case 8:
                            return GetLetter(3) == 'E';
                        case 9:
                            return GetLetter(3) == 'F';
                        case 10:
                            return GetLetter(3) == 'K';
                        case 11:
                            return GetLetter(4) == 'H';
                        case 12:
                            return GetLetter(1) == 'I';
                        case 13:
                            return GetLetter(1) == 'H';
                        case 14:
                            return GetLetter(2) == 'B';
                        case 15:
                            return GetLetter(2) == 'A';
                    }
                    return false;
                case 3:
                    switch (index)
                    {
                        case 1:
                            return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Falls back to '0' for both unused and out-of-range positions, so callers cannot tell the
        /// two apart.
        /// </summary>
        public char GetLetter(int index)
        {
            if (IsLetterUsed(index))
            {
                EngineParameterLetter engineParameterLetter = m_Letters[index - 1];
                return engineParameterLetter.GetLetter();
            }
            return '0';
        }

        /// <summary>
        /// Unlike GetLetter, this throws for an index past the end instead of returning a default.
        /// </summary>
        public EngineParameterLetter GetEngineParameterLetter(int index)
        {
            if (index > m_Letters.Count)
                throw new ArgumentOutOfRangeException("index", "index is bigger then the number of parameters in collection");

            return m_Letters[index - 1];
        }

        /// <summary>
        /// Returns 5, 15 or 1 for types 1, 2 and 3, and 0 for any other type, whatever the stored
        /// string's length.
        /// </summary>
        public int GetNumberOfLetters()
        {
            switch (m_ParameterType)
            {
                case 1:
                    return 5;
                case 2:
                    return 15;
                case 3:
                    return 1;
            }
            return 0;
        }
    }
}
