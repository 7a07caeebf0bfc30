using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Describes an output pane: Name is its key, Title its displayed caption, and CanClose whether
    /// the user may close it.
    /// </summary>
    public class OutputInfo
    {
        /// <summary>
        /// Output Window name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Output Window title
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        ///<summary>
        ///Indicates whether the window can be closed or not
        ///</summary>
        public bool CanClose
        {
            get;
            set;
        }
    }
}
