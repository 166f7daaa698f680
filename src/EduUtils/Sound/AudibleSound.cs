using UnityEngine;

namespace EduUtils
{
    namespace Sound
    {
        /// <summary>
        /// A registered clip as it plays: it can be played again, stopped and looped at any time,
        /// also after it has finished.
        /// </summary>
        public class AudibleSound
        {
            //The source on the sound manager's object that plays this clip and no other.
            internal readonly AudioSource source;

            internal AudibleSound(AudioSource source)
            {
                this.source = source;
            }

            /// <summary>
            /// True while the sound plays.
            /// </summary>
            public bool isPlaying
            {
                get
                {
                    return source.isPlaying;
                }
            }

            /// <summary>
            /// Whether the sound starts over when it ends.
            /// </summary>
            public bool loop
            {
                get
                {
                    return source.loop;
                }
                set
                {
                    source.loop = value;
                }
            }

            /// <summary>
            /// Plays the sound from the start.
            /// </summary>
            public void Play()
            {
                source.Play();
            }

            /// <summary>
            /// Stops the sound.
            /// </summary>
            public void Stop()
            {
                source.Stop();
            }
        }
    }
}
