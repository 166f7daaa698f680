// Stand-in for the game engine's camera, sound, effect and drawing components, kept as data (nothing is rendered or heard).
using System;

namespace UnityEngine
{
    /// <summary>Orthographic camera; a screen pixel is a world unit, so screen (x, y) is world (x, y).</summary>
    public class Camera : Behaviour
    {
        [SerializeField]
        private bool m_Orthographic = true;

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }

        /// <summary>First live, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, transform.position.z + position.z);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { objectName = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Plays nothing; isPlaying is true after Play until the clip's length has passed in game time, unless looping.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private bool m_Loop;

        private bool playing;
        private double startTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool isPlaying
        => playing && m_Clip != null && !IsDead && owner.live && (m_Loop || HeadlessRuntime.Now - startTime < m_Clip.length - 1e-6);

        public void Play()
        {
            playing = true;
            startTime = HeadlessRuntime.Now;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>Emits nothing; plays when its object becomes live and on Play, for duration seconds of game time.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 1;

        private bool playing;
        private double startTime;

        /// <summary>How long one play lasts, in seconds (settable here).</summary>
        public float duration { get => m_Duration; set => m_Duration = value; }

        public bool isPlaying
        => playing && !IsDead && owner.live && HeadlessRuntime.Now - startTime < m_Duration - 1e-6;

        public void Play()
        {
            playing = true;
            startTime = HeadlessRuntime.Now;
        }

        public void Stop()
        {
            playing = false;
        }

        internal override void WentLive()
        {
            Play();
        }
    }

    /// <summary>Plays nothing; remembers the state last asked for.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The state name last passed to Play, or null.</summary>
        public string playedState { get; private set; }

        public void Play(string stateName, int layer)
        {
            playedState = stateName;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private int m_SortingLayerID;
        [SerializeField]
        private int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = new Vector3[0];

        /// <summary>A copy of the line's points.</summary>
        public Vector3[] positions => (Vector3[])m_Positions.Clone();

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, count);
        }

        public void SetPositions(Vector3[] points)
        {
            Array.Copy(points, m_Positions, Math.Min(points.Length, m_Positions.Length));
        }
    }

    public class Texture2D : Object
    {
    }
}
