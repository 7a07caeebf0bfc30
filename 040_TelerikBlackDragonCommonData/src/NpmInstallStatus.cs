namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// States of an npm install; Unknown is 0, the default value.
    /// </summary>
    public enum NpmInstallStatus
    {
        Unknown,
        NotSupported,
        Installing,
        FetchingDefinitions,
        Uploading,
        Completed,
        Failed
    }
}
