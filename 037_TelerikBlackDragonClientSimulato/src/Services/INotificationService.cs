/*
 * Contract for simulated vibration, announced through Vibrating, and for modal or non-modal
 * message and prompt dialogs whose button labels come as params and whose result is awaited.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Simulator.Sensors;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface INotificationService
    {
        event EventHandler Vibrating;
        void Vibrate();
        Task<NotificationDialogResult> Show(string title, string message, string inputBoxText,
            bool isModal, bool isPrompt,
            params string[] buttonLabels);
        void Reset();
    }
}
