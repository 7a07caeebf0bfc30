/*
 * Gives each derived symbology, such as Symbology1D, one settable boolean with a plain backing
 * field.
 */
namespace Telerik.Windows.Controls.Barcode
{
	internal abstract class SymbologyBase
	{
		public SymbologyBase()
		{
		}

    	/// <summary>
    	/// Starts as false until a caller sets CalculateCheckSum.
    	/// </summary>
    	private bool calculateCheckSum;
        public bool CalculateCheckSum
        {
            get { return calculateCheckSum; }
		    set { calculateCheckSum = value; }
        }
	}
}
