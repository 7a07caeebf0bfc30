/*
 * Contract for saving byte arrays by file name with an expiration date, and for loading them
 * either as a stream or through a callback that receives the bytes.
 */
using System;
using System.IO;

namespace Telerik.Windows.Controls.Map
{
    public interface ICacheStorage
    {
        Stream Load(string fileName);

        void LoadAsync(string fileName, Action<byte[]> callback);

        void Save(string fileName, DateTime expirationDate, byte[] tile);
    }
}
