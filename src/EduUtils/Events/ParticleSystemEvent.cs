using UnityEngine;

namespace EduUtils
{
    namespace Events
    {
        /// <summary>
        /// Tells once when the particle system of its object has stopped playing.
        /// </summary>
        public class ParticleSystemEvent : MonoBehaviour
        {
            public delegate void ParticleSystemDelegate(ParticleSystemEvent target);

            /// <summary>
            /// Raised once, when the particle system has stopped. Checked from the frame after
            /// this was made, so it can be subscribed right after Instantiate.
            /// </summary>
            public event ParticleSystemDelegate ParticleSystemDone;

            bool done;

            //Checked every frame rather than by timers, so pausing tweens or cancelling invokes
            //cannot stop it.
            protected void Update()
            {
                if (done)
                {
                    return;
                }
                ParticleSystem system = GetComponent<ParticleSystem>();
                if (system == null)
                {
                    system = GetComponentInChildren<ParticleSystem>();
                }
                if (system != null && system.isPlaying)
                {
                    return;
                }
                done = true;
                particleSystemDone();
            }

            /// <summary>
            /// Raises ParticleSystemDone.
            /// </summary>
            protected virtual void particleSystemDone()
            {
                if (ParticleSystemDone != null)
                {
                    ParticleSystemDone(this);
                }
            }
        }

        /// <summary>
        /// A ParticleSystemEvent that destroys its object when the particle system is done.
        /// </summary>
        public class ParticleSystemCleaner : ParticleSystemEvent
        {
            protected override void particleSystemDone()
            {
                base.particleSystemDone();
                Destroy(gameObject);
            }
        }
    }
}
