namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Image kinds, taking the default values 0 to 2 in declared order.
    /// </summary>
    public enum ImageType
    {
        Icon,
        SplashScreen,
        NinePatch
    }
}
