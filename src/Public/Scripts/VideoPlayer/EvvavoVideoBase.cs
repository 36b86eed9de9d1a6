using System;
using UnityEngine;
using UnityEngine.Video;

namespace Evvavo.Video
{
    /// <summary>
    /// Video object: plays the clip of the video player on the same GameObject
    /// and raises an event for each action, so that the network can repeat it.
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class EvvavoVideoBase : MonoBehaviour
    {
        /// <summary>
        /// Does the video start again when it ends?
        /// </summary>
        public enum LoopBehaviourOptions
        {
            Looped,
            NotLooped
        }

        private VideoPlayer _player;

        /// <summary>
        /// Video loaded event.
        /// </summary>
        public event Action LoadCalled;

        /// <summary>
        /// Video unloaded event.
        /// </summary>
        public event Action UnloadCalled;

        /// <summary>
        /// Play event.
        /// </summary>
        public event Action PlayCalled;

        /// <summary>
        /// Pause event.
        /// </summary>
        public event Action PauseCalled;

        /// <summary>
        /// Stop event.
        /// </summary>
        public event Action StopCalled;

        /// <summary>
        /// Seek event, with the time in seconds.
        /// </summary>
        public event Action<double> SeekCalled;

        /// <summary>
        /// Is the video loaded and ready to play?
        /// </summary>
        public bool MediaOpened => _player.isPrepared;

        /// <summary>
        /// Video length in seconds.
        /// </summary>
        public double Length => _player.length;

        /// <summary>
        /// Current video time in seconds.
        /// </summary>
        public double CurrentTime => _player.time;

        /// <summary>
        /// Seeks the video to the time in seconds.
        /// </summary>
        public double SeekTime
        {
            set => Seek(value);
        }

        /// <summary>
        /// Uniform scale of the video object.
        /// </summary>
        public float Scale => transform.localScale.x;

        /// <summary>
        /// Sets the uniform scale of the video object.
        /// </summary>
        public float ScaleSetter
        {
            set => transform.localScale = Vector3.one * value;
        }

        /// <summary>
        /// Playback speed.
        /// </summary>
        public float Speed => _player.playbackSpeed;

        /// <summary>
        /// Sets the playback speed.
        /// </summary>
        public float SpeedSetter
        {
            set => _player.playbackSpeed = value;
        }

        /// <summary>
        /// Sound volume.
        /// </summary>
        public float Volume => _player.GetDirectAudioVolume(0);

        /// <summary>
        /// Sets the sound volume.
        /// </summary>
        public float VolumeSetter
        {
            set => _player.SetDirectAudioVolume(0, value);
        }

        /// <summary>
        /// Is the sound muted?
        /// </summary>
        public bool IsMuted
        {
            get => _player.GetDirectAudioMute(0);
            set => _player.SetDirectAudioMute(0, value);
        }

        /// <summary>
        /// Does the video start again when it ends?
        /// </summary>
        public LoopBehaviourOptions SetLoopBehaviour
        {
            get => _player.isLooping ? LoopBehaviourOptions.Looped : LoopBehaviourOptions.NotLooped;
            set => _player.isLooping = value == LoopBehaviourOptions.Looped;
        }

        private void Awake()
        {
            _player = GetComponent<VideoPlayer>();
        }

        /// <summary>
        /// Loads the video clip.
        /// </summary>
        public void LoadVideo()
        {
            _player.Prepare();
            LoadCalled?.Invoke();
        }

        /// <summary>
        /// Unloads the video clip.
        /// </summary>
        public void UnloadVideo()
        {
            _player.Stop();
            UnloadCalled?.Invoke();
        }

        /// <summary>
        /// Plays the video.
        /// </summary>
        public void PlayAction()
        {
            _player.Play();
            PlayCalled?.Invoke();
        }

        /// <summary>
        /// Pauses the video.
        /// </summary>
        public void PauseAction()
        {
            _player.Pause();
            PauseCalled?.Invoke();
        }

        /// <summary>
        /// Stops the video and returns it to the start.
        /// </summary>
        public void StopAction()
        {
            _player.Pause();
            _player.time = 0;
            StopCalled?.Invoke();
        }

        /// <summary>
        /// Moves the video to the time.
        /// </summary>
        /// <param name="time">Time in seconds.</param>
        public void Seek(double time)
        {
            _player.time = time;
            SeekCalled?.Invoke(time);
        }
    }
}
