namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    /// <summary>
    /// How a parameter is carried in a request. Without an attribute, only FromRoute or FromBody is
    /// chosen automatically.
    /// </summary>
    public enum ParameterBinding
    {
        /// <summary>
        /// Indicates that the parameter should be bound from the request route.
        /// </summary>
        FromRoute,

        /// <summary>
        /// Indicates that the parameter should be bound from the request query string.
        /// </summary>
        FromQuery,

        /// <summary>
        /// Indicates that the parameter should be bound from the request body.
        /// </summary>
        FromBody,
    }
}
