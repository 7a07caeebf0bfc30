namespace Telerik.BlackDragon.Common.Data.BuildService
{
    using Telerik.BlackDragon.Common.Data.ClientCallback;

    /// <summary>
    /// The client side that a build session calls back: credentials, messages, questions and progress.
    /// </summary>
    public interface IBuildClientCallback : IClientCallback
    {
    }
}
