// Stand-in for Unity: AudioClip and AudioSource (play state, volume, loop; nothing sounds).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        internal byte[] fileBytes;

        // A clip kept as its file; WAV and Ogg Vorbis headers give its length (nothing is decoded).
        internal static AudioClip FromFile(string name, byte[] data)
        {
            var clip = new AudioClip { name = name, fileBytes = data };
            if (data == null || data.Length < 44) return clip;
            string Tag(int at) => at + 4 <= data.Length ? System.Text.Encoding.ASCII.GetString(data, at, 4) : "";
            int I32(int at) => data[at] | data[at + 1] << 8 | data[at + 2] << 16 | data[at + 3] << 24;
            if (Tag(0) == "RIFF" && Tag(8) == "WAVE")
            {
                int channels = 1, rate = 44100, bits = 16;
                for (int at = 12; at + 8 <= data.Length; at += 8 + I32(at + 4) + (I32(at + 4) & 1))
                {
                    if (Tag(at) == "fmt ") { channels = data[at + 10] | data[at + 11] << 8; rate = I32(at + 12); bits = data[at + 22] | data[at + 23] << 8; }
                    else if (Tag(at) == "data" && channels > 0 && bits > 0)
                    {
                        clip.length = (float)(I32(at + 4) / (channels * bits / 8)) / rate;
                        break;
                    }
                }
            }
            else if (Tag(0) == "OggS" && Tag(29) == "vorb")
            {
                int rate = I32(40);
                for (int at = data.Length - 14; at >= 0 && rate > 0; at--)
                    if (data[at] == 'O' && Tag(at) == "OggS") { clip.length = (float)I32(at + 6) / rate; break; }
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        float position, anchoredAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Playing until stopped, or until a clip of known length has run out; time moves with the game clock.
        public bool isPlaying => playing && !paused && (loop || clip == null || clip.length <= 0 || time < clip.length);
        public float time
        {
            get => playing && !paused ? position + (Time.time - anchoredAt) : position;
            set { position = value; anchoredAt = Time.time; }
        }

        public void Play() { if (playing && !paused) position = 0; playing = true; paused = false; anchoredAt = Time.time; }
        public void Stop() { playing = paused = false; position = 0; }
        public void Pause() { if (playing && !paused) { position = time; paused = true; } }
        public void UnPause() { if (paused) { paused = false; anchoredAt = Time.time; } }
        /// <summary>
        /// PlayOneShot does nothing in this stub, unlike Unity, which plays the clip once at the
        /// given volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
