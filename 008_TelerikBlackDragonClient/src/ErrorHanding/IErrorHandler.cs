/*
 * Two error contracts: one decides which exceptions should be handled, the other handles them and
 * is told whether each one is critical.
 */
using System;

namespace Telerik.BlackDragon.Client.ErrorHanding
{
    public interface IErrorFilter
    {
        bool ShouldHandleException(Exception exception);
    }

    public interface IErrorHandler
    {
        void HandleException(Exception exception, bool isCritical);
    }
}
