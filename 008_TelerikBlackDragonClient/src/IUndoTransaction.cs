/*
 * A disposable group of undo changes, ended by Commit or Cancel.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public interface IUndoTransaction : IDisposable
    {
        void Commit();
        void Cancel();
    }
}
