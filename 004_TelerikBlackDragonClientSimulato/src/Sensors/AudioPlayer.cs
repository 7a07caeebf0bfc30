/*
 * Plays audio through a WPF MediaPlayer and returns a task that completes once media has opened.
 * The open state lasts for the player's lifetime: Play opens the given source until MediaOpened
 * first fires. After that, every Play call simply plays the media already loaded.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using Telerik.BlackDragon.Client;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class AudioPlayer : IAudioPlayer
    {
        private readonly MediaPlayer mediaPlayer;
        /// <summary>
        /// A single completion source serves the whole player lifetime, so it completes once on the
        /// first MediaOpened; later MediaOpened events leave it as it is.
        /// </summary>
        private readonly TaskCompletionSource taskCompletionSource = new TaskCompletionSource();

        public AudioPlayer()
        {
            this.mediaPlayer = new MediaPlayer();
            this.mediaPlayer.MediaOpened += MediaPlayerMediaOpened;
        }

        public Task Play(Uri source)
        {
            // Until the first MediaOpened, each call opens the given source again; after it, the
            // source argument is not used.
            if (!this.taskCompletionSource.Task.IsCompleted)
            {
                this.mediaPlayer.Open(source);
            }

            this.mediaPlayer.Play();

            return this.taskCompletionSource.Task;
        }

        public void Pause()
        {
            this.mediaPlayer.Pause();
        }

        public void Stop()
        {
            this.mediaPlayer.Stop();
        }

        public double GetCurrentPosition()
        {
            return this.mediaPlayer.Position.TotalSeconds;
        }

        public double GetDuration()
        {
            if (this.mediaPlayer.NaturalDuration.HasTimeSpan)
            {
                return this.mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
            }
            else
            {
                // -1 means the duration is unknown, as happens before the media opens or when it
                // has no natural length.
                return -1;
            }
        }

        private void MediaPlayerMediaOpened(object sender, EventArgs e)
        {
            this.taskCompletionSource.TrySetResult();
        }
    }
}
