namespace Telerik.BlackDragon.Client.Analytics
{
    /// <summary>
    /// Represents an object that can assosiate a context messagae with an exception
    /// </summary>
    /// <remarks>
    /// This interface is used to create a better understanding of the context in which the exception happened.
    /// Adding the type of a ViewModel, that lays behind the current <see cref="System.Windows.Window"/>, would add some value towards the debugging process.
    /// </remarks>
    public interface IAnalyticsContextProvider
    {
        /// <summary>
        /// Gets the context message
        /// </summary>
        string ContextMessage { get; }
    }
}
