/*
 * Named-channel messaging: start or stop listening per channel, send strings, observe incoming
 * messages as a stream, and set a channel prefix.
 */
using System;
using System.Reactive.Subjects;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ICommunicationService
    {
        void StartListening(string channelName);
        void StopListening(string channelName);
        void SendMessage(string channelName, string message);
        IObservable<CommunicationMessage> Messages { get; }

        string ChannelPrefix { get; set; }
    }
}
