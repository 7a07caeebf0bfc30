using System;
using System.Linq.Expressions;
using System.Net.Http;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Routing
{
    /// <summary>
    /// One addressable endpoint produced from a service route and an action route.
    /// </summary>
    public class Route
    {
        /// <summary>
        /// Gets or sets the <see cref="HttpMethod"/> associated with this route.
        /// </summary>    
        public HttpMethod HttpMethod { get; set; }

        /// <summary>
        /// Gets or sets the template associated with this route.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Gets or sets the order in which the routes are matched.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets the complete, merged template associated with this route (service template + action template + action params).
        /// </summary>
        public string CompleteTemplate { get; set; }

        /// <summary>
        /// True for session-factory actions, whose routes have no verb and no parameter
        /// placeholders.
        /// </summary>
        public bool IsDuplex { get; set; }

        public ReflectedHttpActionInfo ActionInfo { get; set; }

        public override string ToString()
        {
            // Duplex routes leave HttpMethod unset, so only the template is shown for them.
            if (this.HttpMethod == null)
            {
                return this.CompleteTemplate;
            }

            return String.Format("{0}: {1}", this.HttpMethod.Method.ToUpper(), this.CompleteTemplate);
        }
    }
}
