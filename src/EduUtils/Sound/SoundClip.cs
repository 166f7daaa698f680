using UnityEngine;

namespace EduUtils
{
    namespace Sound
    {
        /// <summary>
        /// A clip registered with the <see cref="SoundManager"/> under a channel name. Pass it to
        /// <see cref="SoundManager.Play"/> to hear it.
        /// </summary>
        public class SoundClip
        {
            /// <summary>
            /// The audio of the clip.
            /// </summary>
            public readonly AudioClip clip;
            /// <summary>
            /// The channel the clip was registered under, for instance "SFX" or "VOICE".
            /// </summary>
            public readonly string channel;

            internal SoundClip(AudioClip clip, string channel)
            {
                this.clip = clip;
                this.channel = channel;
            }
        }
    }
}
