// Stand-in for UnityEngine's audio (engine not present): clips are read from WAV headers, sources keep
// their state (clip, volume, loop, playing, the one-shots played) so the host can show it; nothing is heard.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>A sound loaded from a WAV file under Resources.</summary>
    public class AudioClip : Object
    {
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public int samples { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        [ModuleInitializer]
        internal static void RegisterLoader()
        {
            Resources.RegisterLoader(typeof(AudioClip), ".wav", FromWav);
        }

        /// <summary>Reads the format and data chunks of a PCM WAV file.</summary>
        private static Object FromWav(string file)
        {
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
                reader.ReadBytes(12);
                int bitsPerSample = 16;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = new string(reader.ReadChars(4));
                    var size = reader.ReadInt32();
                    var next = reader.BaseStream.Position + size;
                    if (id == "fmt ")
                    {
                        reader.ReadInt16();
                        clip.channels = reader.ReadInt16();
                        clip.frequency = reader.ReadInt32();
                        reader.ReadBytes(6);
                        bitsPerSample = reader.ReadInt16();
                    }
                    else if (id == "data")
                    {
                        clip.samples = size / (clip.channels * bitsPerSample / 8);
                    }

                    reader.BaseStream.Position = next;
                }

                return clip;
            }
        }
    }

    /// <summary>Plays clips: keeps what it plays instead of making sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>Host API: every clip played as a one-shot, in order.</summary>
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null) OneShots.Add(oneShot);
        }
    }
}
