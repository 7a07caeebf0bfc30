/*
 * Event data for a wizard navigation request: a target identifier, a direction, optional data and
 * a SetDefault flag, all fixed at construction. Every constructor chains down to the four-argument
 * one, supplying Forward, null data and false wherever an argument is omitted.
 */
namespace Telerik.BlackDragon.Client.UI.Wizard
{
    using System;

    public class NavigationEventArgs : EventArgs
    {
        private readonly string identifier;

        private readonly NavigationDirection direction;

        private readonly bool setDefault;

        private readonly object data;

        /// <summary>
        /// A bare null cannot convert to bool or to the enum, so this call binds to the
        /// identifier-and-data overload and ends as Forward, null, false.
        /// </summary>
        public NavigationEventArgs(string identifier)
            : this(identifier, null)
        {

        }

        /// <summary>
        /// Here null again binds to the data parameter, so this ends as Forward direction with null
        /// data and the given flag.
        /// </summary>
        public NavigationEventArgs(string identifier, bool setDefault)
            : this(identifier, null, setDefault)
        {
        }

        public NavigationEventArgs(string identifier, object data)
            : this(identifier, NavigationDirection.Forward, data, false)
        {
        }

        public NavigationEventArgs(string identifier, object data, bool setDefault)
            : this(identifier, NavigationDirection.Forward, data, setDefault)
        {
        }

        public NavigationEventArgs(string identifier, NavigationDirection direction)
            : this(identifier, direction, null, false)
        {
        }

        public NavigationEventArgs(string identifier, NavigationDirection direction, object data)
            : this(identifier, direction, data, false)
        {
        }

        /// <summary>
        /// Only the overloads that take a direction can set a direction other than Forward.
        /// </summary>
        public NavigationEventArgs(string identifier, NavigationDirection direction, object data, bool setDefault)
        {
            this.identifier = identifier;
            this.direction = direction;
            this.setDefault = setDefault;
            this.data = data;
        }

        public string Identifier
        {
            get { return this.identifier; }
        }

        public NavigationDirection Direction
        {
            get { return this.direction; }
        }

        public bool SetDefault
        {
            get { return this.setDefault; }
        }

        public object Data
        {
            get { return this.data; }
        }
    }
}
