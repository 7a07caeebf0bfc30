/*
 * A disposable bulk-edit scope that records the paths of files changed within it.
 */
using System;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public interface IBulkEditContext : IDisposable
    {
        void RegisterFileChange(string filePath);
    }
}
