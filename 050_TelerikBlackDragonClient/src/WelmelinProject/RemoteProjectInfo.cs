/*
 * Carries one remote project's AppId as a settable string.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public class RemoteProjectInfo
    {
        public string AppId { get; set; }
    }
}
