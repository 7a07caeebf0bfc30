namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    /// <summary>
    /// Copied from org.apache.cordova.PluginResult.java file to simulate PluginsResult.status property.
    /// </summary>
    public enum CordovaPluginResultStatus
    {
        /// <summary>
        /// Values must keep their order, because the number is the Cordova result status.
        /// </summary>
        NOResult = 0,
        OK,
        ClassNotFoundException,
        IllegalAccessException,
        InstantiationException,
        MalformedUrlException,
        IOException,
        InvalidAction,
        JsonException,
        Error
    }
}
