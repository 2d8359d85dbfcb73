// Stand-in for UnityEngine.Video: the player keeps its clip, time and frame, is prepared at once and lets game time run while playing; nothing is decoded, so clips have no frames and never reach their end. Not the real engine.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        const double FrameRate = 30;
        VideoClip m_Clip;
        double m_Time, m_PlayedAt;
        Texture m_Texture;

        public event EventHandler loopPointReached;
        public event EventHandler frameDropped;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; isPrepared = false; time = 0; } }
        public ulong frameCount => 0;
        public Texture texture => isPrepared ? m_Texture : null;

        public double time
        {
            get { return isPlaying ? m_Time + (Time.timeAsDouble - m_PlayedAt) : m_Time; }
            set { m_Time = value < 0 ? 0 : value; m_PlayedAt = Time.timeAsDouble; }
        }

        public long frame { get { return (long)(time * FrameRate); } set { time = value / FrameRate; } }

        public void Play()
        {
            if (m_Texture == null) m_Texture = new Texture2D(16, 16, TextureFormat.RGBA32, false);
            isPrepared = true;
            if (isPlaying) return;
            m_PlayedAt = Time.timeAsDouble;
            isPlaying = true;
        }

        public void Pause()
        {
            m_Time = time;
            isPlaying = false;
        }
    }
}
