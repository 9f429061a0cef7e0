// Stand-in for the Unity engine: animation and audio (plain: clips are blank placeholders that only
// last their length of game time, and nothing is animated or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        private float m_Length;

        public float length
        {
            get { return m_Length; }
            set { m_Length = Math.Max(0f, value); }
        }
    }

    public sealed class Animation : Behaviour
    {
        [Serializable]
        private sealed class State
        {
            public string name;
            public AnimationClip clip;
        }

        private AnimationClip m_Clip;
        private List<State> m_States = new List<State>();
        private string m_PlayingName;
        private AnimationClip m_Playing;
        private float m_PlayStart;

        // The default clip, played by Play().
        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("Animation.AddClip: the clip is null.");
                return;
            }
            State state = m_States.Find(s => s.name == newName);
            if (state == null)
            {
                state = new State();
                state.name = newName;
                m_States.Add(state);
            }
            state.clip = clip;
        }

        public bool Play()
        {
            if (!Alive(m_Clip))
            {
                return false;
            }
            State state = m_States.Find(s => ReferenceEquals(s.clip, m_Clip));
            Start(state != null ? state.name : m_Clip.name, m_Clip);
            return true;
        }

        // Plays the clip added under that name (or the default clip by its name), stopping the
        // one playing.
        public bool Play(string animation)
        {
            State state = m_States.Find(s => s.name == animation);
            AnimationClip found = state != null ? state.clip : (Alive(m_Clip) && m_Clip.name == animation ? m_Clip : null);
            if (!Alive(found))
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            Start(animation, found);
            return true;
        }

        private void Start(string stateName, AnimationClip playing)
        {
            m_PlayingName = stateName;
            m_Playing = playing;
            m_PlayStart = Engine.time;
        }

        public bool isPlaying
        {
            get { return Alive(m_Playing) && Engine.time < m_PlayStart + m_Playing.length - 1e-4f; }
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_PlayingName == name;
        }
    }

    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Frequency;

        private AudioClip()
        {
        }

        // A silent clip of the given size; only its length matters to the stand-in.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
            {
                Debug.LogError("AudioClip.Create: samples, channels and frequency must be larger than 0.");
                return null;
            }
            AudioClip clip = new AudioClip();
            clip.name = name ?? "";
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }

        public float length
        {
            get { return (float)m_Samples / m_Frequency; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Pitch = 1f;
        private float m_Volume = 1f;
        private bool m_Playing;
        private float m_PlayStart;

        // Changing the clip stops the one playing.
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                {
                    m_Playing = false;
                }
                m_Clip = value;
            }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        // Plays the clip from its start; a disabled or inactive source can't play.
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            m_Playing = true;
            m_PlayStart = Engine.time;
        }

        // The clip plays for its length at the current pitch.
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || !Alive(m_Clip) || !isActiveAndEnabled)
                {
                    return false;
                }
                float speed = Math.Abs(m_Pitch);
                return speed == 0f || (Engine.time - m_PlayStart) * speed < m_Clip.length - 1e-4f;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = Mathf.Clamp01(value); }
        }

        internal static void ResetState()
        {
            s_Volume = 1f;
        }
    }
}
