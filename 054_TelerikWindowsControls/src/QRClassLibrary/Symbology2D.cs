/*
 * Base type holding a character list and a character-to-string map that a subclass assigns in its
 * constructor. Each stays null until it is set.
 */
using System.Collections.Generic;
using System.Text;

namespace QRClassLibrary
{
    internal abstract class Symbology2D
    {
        #region Fields
        List<char> charset;
        Dictionary<char, string> encoding;
        #endregion Fields

        #region Properties
        public List<char> CharSet
        {
            get { return charset; }
            set { charset = value; }
        }

        public Dictionary<char, string> Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }
        #endregion Properties
    }
}
