namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    /// <summary>
    /// A session that receives its callback target through Initialize.
    /// </summary>
    public interface IOperationSession<TCallback> : IOperationSession
    {
        void Initialize(TCallback callback);
    }
}
