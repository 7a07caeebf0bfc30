using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    /// <summary>
    /// A duplex session opened by a session-factory action; disposing it ends the session.
    /// </summary>
    public interface IOperationSession : IDisposable
    {
    }

    /// <summary>
    /// A session that receives its callback target through Initialize.
    /// </summary>
    public interface IOperationSession<TCallback> : IOperationSession
    {
        void Initialize(TCallback callback);
    }
}
