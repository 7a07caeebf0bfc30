/*
 * Simulates the Media service by keeping one IAudioPlayer per player id, which the caller supplies
 * as the first JSON argument. create validates the resource and adds a player from the export
 * factory. release stops and removes that player. The play, stop, pause and position calls go
 * through Execute, which looks up the player on the synchronization context. State and duration
 * changes are pushed back by running a Media.onStatus script in the simulator browser.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Telerik.BlackDragon.Client.Simulator.Services;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Common.Helpers;
    using Newtonsoft.Json.Linq;

    public class MediaSensor : SimulatorSensorBase
    {
        /// <summary>
        /// An Android asset prefix, matched without regard to case, that is stripped so asset paths
        /// resolve against BasePath.
        /// </summary>
        private const string AndroidPathPrefix = "/android_asset/www/";
        /// <summary>
        /// The message type constants select what Media.onStatus receives: 1 carries a state value,
        /// 2 carries the duration.
        /// </summary>
        private const int MediaStateMessageType = 1;
        private const int MediaDurationMessageType = 2;
        private const int MediaRunningState = 2;
        private const int MediaPausedState = 3;
        private const int MediaStoppedState = 4;

        private const string SensorServiceName = "Media";

        private const string StartPlayingAudioMethodName = "startPlayingAudio";
        private const string StopPlayingAudioMethodName = "stopPlayingAudio";
        private const string PausePlayingAudioMethodName = "pausePlayingAudio";
        private const string GetCurrentPositionAudioMethodName = "getCurrentPositionAudio";
        private const string CreateMethodName = "create";
        private const string ReleaseMethodName = "release";

        /// <summary>
        /// A plain Dictionary, which is read and changed inside the delegates run on the
        /// synchronization context by the task factory, or through SynchronizationContext.Send in
        /// Create.
        /// </summary>
        private readonly IDictionary<string, IAudioPlayer> mediaPlayersById;
        
        [Import]
        public ExportFactory<IAudioPlayer> AudioPlayerFactory { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        public MediaSensor()
        {
            this.mediaPlayersById = new Dictionary<string, IAudioPlayer>();

            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>
                                  {
                                      { CreateMethodName, this.Create },
                                      { StartPlayingAudioMethodName, this.StartPlayingAudio },
                                      { StopPlayingAudioMethodName, this.StopPlayingAudio },
                                      { PausePlayingAudioMethodName, this.PausePlayingAudio },
                                      { GetCurrentPositionAudioMethodName, this.GetCurrentPositionAudio },
                                      { ReleaseMethodName, this.Release }
                                  });
        }

        public override void Reset()
        {
            // Every player is stopped before the map is cleared, so no audio continues after a
            // reset.
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                foreach (var mediaPlayer in this.mediaPlayersById.Values)
                {
                    mediaPlayer.Stop();
                }

                this.mediaPlayersById.Clear();
            });
        }

        private void Create(CallbackInvocator invocator, string arguments)
        {
            // Unlike the other handlers, this runs through the imported SynchronizationContext's
            // Send rather than the task factory.
            this.SynchronizationContext.Send(() =>
            {
                var argumentsArray = JArray.Parse(arguments);
                MediaError error;
                // The resource path is the second argument. It is rejected if it is empty, or if
                // it resolves neither to an existing file under BasePath nor to an absolute URI.
                var isValidAudioResource = this.IsValidAudioResource((string) argumentsArray[1]);
                if (!isValidAudioResource)
                {
                    // On rejection the caller receives an error result and no player is created or
                    // registered.
                    error = new MediaError(1, null);
                    invocator.Error(Services.ExecuteProcessors.CordovaPluginResultStatus.Error, error);
                    return;
                }

                var mediaPlayer = this.AudioPlayerFactory.CreateExport().Value;
                // Dictionary.Add throws for an id that is already registered, so an id must be
                // released before it is created again.
                this.mediaPlayersById.Add((string)argumentsArray[0], mediaPlayer);
            });
        }

        private void Release(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                var argumentsArray = JArray.Parse(arguments);
                var mediaPlayerId = (string)argumentsArray[0];

                IAudioPlayer mediaPlayer;
                // An unknown id is ignored silently, and release never replies to the caller.
                if (this.mediaPlayersById.TryGetValue(mediaPlayerId, out mediaPlayer))
                {
                    mediaPlayer.Stop();
                    this.mediaPlayersById.Remove(mediaPlayerId);
                }
            });
        }

        private void StartPlayingAudio(CallbackInvocator invocator, string arguments)
        {
            this.Execute(arguments, (argumentsArray, mediaPlayer) =>
                                    {
                                        var mediaPlayerId = (string)argumentsArray[0];
                                        var mediaResourcePath = (string)argumentsArray[1];
                                        
                                        string mediaResourceAbsolutePath;
                                        // If the path cannot be resolved, nothing plays and no
                                        // status is sent.
                                        if (this.TryGetMediaResourceAbsolutePath(mediaResourcePath, out mediaResourceAbsolutePath))
                                        {
                                            this.PlayAudio(mediaPlayerId, mediaResourceAbsolutePath, mediaPlayer);
                                        }
                                    });
        }

        private void StopPlayingAudio(CallbackInvocator invocator, string arguments)
        {
            // The stopped state is pushed only after Stop has been called on the player.
            this.Execute(arguments, (argumentsArray, mediaPlayer) =>
                                    {
                                        mediaPlayer.Stop();
                                        this.UpdateMediaStatus((string)argumentsArray[0], MediaStateMessageType, MediaStoppedState);
                                    });
        }

        private void PausePlayingAudio(CallbackInvocator invocator, string arguments)
        {
            this.Execute(arguments, (argumentsArray, mediaPlayer) =>
                                    {
                                        mediaPlayer.Pause();
                                        this.UpdateMediaStatus((string)argumentsArray[0], MediaStateMessageType, MediaPausedState);
                                    });
        }

        private void GetCurrentPositionAudio(CallbackInvocator invocator, string arguments)
        {
            this.Execute(arguments, (argumentsArray, mediaPlayer) =>
                                    {
										// This is the only Execute-based handler that replies
										// through the invocator. The others report through
										// Media.onStatus.
										var currentPosition = mediaPlayer.GetCurrentPosition();
										invocator.Success(currentPosition);
                                    });
        }

        /// <summary>
        /// Parses on the caller's thread and looks the player up on the synchronization context; a
        /// missing id means the action never runs and the caller gets no reply.
        /// </summary>
        private void Execute(string arguments, Action<JArray, IAudioPlayer> action)
        {
            var argumentsArray = JArray.Parse(arguments);
            var mediaPlayerId = (string)argumentsArray[0];

            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                IAudioPlayer mediaPlayer;
                if (this.mediaPlayersById.TryGetValue(mediaPlayerId, out mediaPlayer))
                {
                    action(argumentsArray, mediaPlayer);
                }
            });
        }

        /// <summary>
        /// This is async void, so its caller does not wait for it, and exceptions from Play are not
        /// returned to the handler. The running state is reported only after Play completes, and
        /// the duration is read after that.
        /// </summary>
        private async void PlayAudio(string mediaPlayerId, string resource, IAudioPlayer mediaPlayer)
        {
            Uri uri;
            // A relative resource is skipped without a status update.
            if (Uri.TryCreate(resource, UriKind.Absolute, out uri))
            {
                await mediaPlayer.Play(uri);
                
                this.UpdateMediaStatus(mediaPlayerId, MediaStateMessageType, MediaRunningState);

                var duration = mediaPlayer.GetDuration();
                this.UpdateMediaStatus(mediaPlayerId, MediaDurationMessageType, duration);
            }
        }

        private void UpdateMediaStatus(string id, int messageType, double status)
        {
            IWebBrowser simulator;
            if (this.SimulatorLoadService.TryGetSimulator(out simulator))
            {
                // The invariant culture keeps decimal points stable. For example, a duration of
                // 12.5 renders as "Media.onStatus('p1', 2, 12.5);" and not with a comma.
                var script = string.Format(CultureInfo.InvariantCulture, "Media.onStatus('{0}', {1}, {2});", id, messageType, status);
                // The update is sent only when a simulator browser is available. Otherwise the
                // status is dropped.
                simulator.ExecuteScript(script);
            }
        }

        private bool IsValidAudioResource(string mediaResourcePath)
        {
            if (string.IsNullOrEmpty(mediaResourcePath))
            {
                return false;
            }

            string absolutePath;
            return this.TryGetMediaResourceAbsolutePath(mediaResourcePath, out absolutePath);
        }

        /// <summary>
        /// Resolution order: strip the Android prefix, then combine the result with BasePath, and
        /// accept it if that forms an absolute URI whose local file exists. Otherwise fall back to
        /// the stripped path itself, and succeed only if it is already an absolute URI. For
        /// example, "/android_asset/www/sounds/a.mp3" becomes "sounds/a.mp3", which is then looked
        /// up under BasePath.
        /// </summary>
        private bool TryGetMediaResourceAbsolutePath(string mediaResourcePath, out string mediaResourceAbsolutePath)
        {
            if (mediaResourcePath.StartsWith(AndroidPathPrefix, StringComparison.OrdinalIgnoreCase))
            {
                mediaResourcePath = mediaResourcePath.Substring(AndroidPathPrefix.Length);
            }

            var absolutePath = Path.Combine(this.BasePath, mediaResourcePath);

            Uri uri;
            if (Uri.TryCreate(absolutePath, UriKind.Absolute, out uri) && this.FileSystemHelper.FileExists(uri.LocalPath))
            {
                mediaResourceAbsolutePath = uri.LocalPath;
                return true;
            }

            // On the fallback path the out value is the stripped path, even when the method
            // returns false.
            mediaResourceAbsolutePath = mediaResourcePath;
            return Uri.TryCreate(mediaResourcePath, UriKind.Absolute, out uri);
        }
    }
}
