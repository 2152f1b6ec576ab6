// Stand-in for Unity: AudioClip and AudioSource (play state, volume, loop; nothing sounds).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 2;
        internal byte[] fileBytes;

        internal static AudioClip Blank(string name) => new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        float startedAt, pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Playing until stopped, or until a clip of known length has run out.
        public bool isPlaying => playing && !paused && (loop || clip == null || clip.length <= 0 || time < clip.length);
        public float time => playing ? ((paused ? pausedAt : Time.time) - startedAt) * pitch : 0f;

        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
