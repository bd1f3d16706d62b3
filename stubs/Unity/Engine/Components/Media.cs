// Stand-in for Unity's audio and video types: clips that know their length, players that keep their settings and a play position; no sound or picture is produced.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's audio and video classes as holders of settings, where a clip's length comes
    /// from its sample or frame count and a player's position comes from game time or explicit
    /// calls rather than any decoder, so every call changes state at once.
    /// </summary>
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        [SerializeField] bool m_LoadInBackground;
        [NonSerialized] float[] data;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("Invalid clip parameters");
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, data = new float[lengthSamples * channels] };
        }
        /// <summary>Built by the asset importer from a file's header.</summary>
        internal static AudioClip FromFormat(string name, int samples, int channels, int frequency) => new AudioClip { name = name, m_Samples = samples, m_Channels = channels, m_Frequency = frequency };
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public bool loadInBackground => m_LoadInBackground;
        /// <summary>
        /// Always Loaded, and both load calls return true without doing any work, whereas Unity
        /// reports the real state of loading.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data == null) return false;
            Array.Copy(data, Math.Min(data.Length, offsetSamples * m_Channels), buffer, 0, Math.Max(0, Math.Min(buffer.Length, data.Length - offsetSamples * m_Channels)));
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (data == null) data = new float[m_Samples * m_Channels];
            Array.Copy(buffer, 0, data, Math.Min(data.Length, offsetSamples * m_Channels), Math.Max(0, Math.Min(buffer.Length, data.Length - offsetSamples * m_Channels)));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_PlayOnAwake = true, m_Loop, m_Mute;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_SpatialBlend, m_MinDistance = 1f, m_MaxDistance = 500f, m_StereoPan;
        [SerializeField] int m_Priority = 128;
        [SerializeField] AudioRolloffMode m_RolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime, offset;
        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public float panStereo { get => m_StereoPan; set => m_StereoPan = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public int priority { get => m_Priority; set => m_Priority = value; }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
        /// <summary>The play position, from game time since Play.</summary>
        public float time
        {
            get
            {
                if (!playing || m_audioClip == null) return offset;
                float t = offset + (Time.time - startTime) * m_Pitch;
                return m_Loop && m_audioClip.length > 0 ? Mathf.Repeat(t, m_audioClip.length) : Mathf.Min(t, m_audioClip.length);
            }
            set { offset = value; startTime = Time.time; }
        }
        public bool isPlaying => playing && m_audioClip != null && (m_Loop || offset + (Time.time - startTime) * m_Pitch < m_audioClip.length);
        public void Play() { if (m_audioClip == null) return; playing = true; startTime = Time.time; offset = 0f; }
        /// <summary>
        /// The delay is ignored and playback starts at once, while Unity starts the clip after the
        /// given delay.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        /// <summary>
        /// Does nothing, while Unity plays the clip over whatever the source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { playing = false; offset = 0f; }
        public void Pause() { offset = time; playing = false; }
        public void UnPause() { if (m_audioClip != null) { playing = true; startTime = Time.time; } }
        /// <summary>
        /// Does nothing, while Unity creates a temporary object with an AudioSource at the position
        /// and plays the clip from it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        void Awake() { if (Application.isPlaying && m_PlayOnAwake && m_audioClip != null) Play(); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
    public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }

    public sealed class VideoClip : Object
    {
        [SerializeField] string m_OriginalPath = "";
        [SerializeField] ulong m_FrameCount;
        [SerializeField] double m_FrameRate = 30.0;
        [SerializeField] uint m_Width, m_Height;
        [SerializeField] ushort m_AudioTrackCount;
        VideoClip() { }
        /// <summary>Built by the asset importer from a file and what it could read of its format.</summary>
        internal static VideoClip FromFile(string path, uint width, uint height, double frameRate, ulong frameCount) =>
            new VideoClip { name = System.IO.Path.GetFileNameWithoutExtension(path), m_OriginalPath = path, m_Width = width, m_Height = height, m_FrameRate = frameRate, m_FrameCount = frameCount };
        public string originalPath => m_OriginalPath;
        public ulong frameCount => m_FrameCount;
        public double frameRate => m_FrameRate;
        public double length => m_FrameRate > 0 ? m_FrameCount / m_FrameRate : 0.0;
        public uint width => m_Width;
        public uint height => m_Height;
        public ushort audioTrackCount => m_AudioTrackCount;
        /// <summary>
        /// Fixed at 1:1 in this stub, while Unity reads the pixel aspect ratio from the clip's
        /// file.
        /// </summary>
        public uint pixelAspectRatioNumerator => 1;
        public uint pixelAspectRatioDenominator => 1;
    }

    /// <summary>Keeps its source, target and play state; frame and time move only when set, as no decoder runs.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        [SerializeField] VideoSource m_DataSource;
        [SerializeField] VideoClip m_VideoClip;
        [SerializeField] string m_Url = "";
        [SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.MaterialOverride;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] Renderer m_TargetMaterialRenderer;
        [SerializeField] string m_TargetMaterialProperty = "_MainTex";
        [SerializeField] Camera m_TargetCamera;
        [SerializeField] bool m_PlayOnAwake = true, m_Looping, m_SkipOnDrop = true, m_WaitForFirstFrame = true;
        [SerializeField] float m_PlaybackSpeed = 1f;
        [SerializeField] VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;
        [SerializeField] VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;
        [NonSerialized] bool prepared, playing, paused;
        [NonSerialized] long frame_ = -1;

        public VideoSource source { get => m_DataSource; set => m_DataSource = value; }
        public VideoClip clip { get => m_VideoClip; set { m_VideoClip = value; prepared = false; } }
        public string url { get => m_Url; set { m_Url = value; prepared = false; } }
        public VideoRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public Renderer targetMaterialRenderer { get => m_TargetMaterialRenderer; set => m_TargetMaterialRenderer = value; }
        public string targetMaterialProperty { get => m_TargetMaterialProperty; set => m_TargetMaterialProperty = value; }
        public Camera targetCamera { get => m_TargetCamera; set => m_TargetCamera = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isLooping { get => m_Looping; set => m_Looping = value; }
        public bool skipOnDrop { get => m_SkipOnDrop; set => m_SkipOnDrop = value; }
        public bool waitForFirstFrame { get => m_WaitForFirstFrame; set => m_WaitForFirstFrame = value; }
        public float playbackSpeed { get => m_PlaybackSpeed; set => m_PlaybackSpeed = value; }
        public VideoAudioOutputMode audioOutputMode { get => m_AudioOutputMode; set => m_AudioOutputMode = value; }
        public VideoAspectRatio aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
        public bool sendFrameReadyEvents { get; set; }
        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        /// <summary>
        /// Always true, while in Unity it depends on the source that is playing.
        /// </summary>
        public bool canSetTime => true;
        public double frameRate => m_VideoClip != null ? m_VideoClip.frameRate : 0;
        public ulong frameCount => m_VideoClip != null ? m_VideoClip.frameCount : 0;
        public double length => m_VideoClip != null ? m_VideoClip.length : 0;
        public uint width => m_VideoClip != null ? m_VideoClip.width : 0;
        public uint height => m_VideoClip != null ? m_VideoClip.height : 0;
        public Texture texture => m_TargetTexture;
        public long frame { get => frame_; set => frame_ = value; }
        public double time { get => frame_ < 0 || frameRate <= 0 ? 0 : frame_ / frameRate; set => frame_ = frameRate > 0 ? (long)Math.Round(value * frameRate) : 0; }

        bool HasSource => m_DataSource == VideoSource.VideoClip ? m_VideoClip != null : !string.IsNullOrEmpty(m_Url);
        /// <summary>
        /// Completes at once and raises prepareCompleted before returning, whereas Unity prepares
        /// asynchronously and raises the event later.
        /// </summary>
        public void Prepare()
        {
            if (prepared) return;
            if (!HasSource) { errorReceived?.Invoke(this, "No video source."); return; }
            prepared = true;
            if (frame_ < 0) frame_ = 0;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            Prepare();
            if (!prepared) return;
            playing = true; paused = false;
            started?.Invoke(this);
        }
        public void Pause() { Prepare(); if (prepared) { playing = true; paused = true; } }
        public void Stop() { playing = false; paused = false; prepared = false; frame_ = -1; }
        /// <summary>
        /// Raises frameReady whether or not sendFrameReadyEvents is set, while Unity raises it only
        /// when that property is true.
        /// </summary>
        public void StepForward() { if (prepared) frame_++; frameReady?.Invoke(this, frame_); }
        void Awake() { if (Application.isPlaying && m_PlayOnAwake) Play(); }
    }
}
