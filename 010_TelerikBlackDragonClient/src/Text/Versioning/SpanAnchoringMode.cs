namespace Telerik.BlackDragon.Client.Text.Versioning
{
    /// <summary>
    /// Decides whether text inserted exactly at a span edge falls inside the span when it is
    /// translated to a later version.
    /// </summary>
    public enum SpanAnchoringMode
    {
        /// <summary>
        /// Exlude both edges when a text has been inserted on a bound of a span. 
        /// </summary>
        EdgeExclusive = 0,
        /// <summary>
        /// Include both edges when a text has been inserted on a bound of a span.        
        /// </summary>
        EdgeInclusive = 1,
        /// <summary>
        /// Includes the span's start and excludes its end if a text has been inserted on their bounds
        /// </summary>
        EdgeAfterInsertion = 2,
        /// <summary>
        /// Includes the span's end and excludes its start if a text has bee inserted on their bounds
        /// </summary>
        EdgeBeforeInsertion = 3
    }
}
