// Stand-in for the Unity engine (not Unity itself): materials, lines, particles and sound, as LaserChess calls them.
// Nothing is drawn or heard; each keeps the state that the engine would show.
namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// particleCount here only grows with time and ignores lifetime and maxParticles, unlike
        /// Unity's count of live particles.
        /// </summary>
        float startSize = 1, startSpeed = 5, rateOverTime = 10, clearedAt, playedAt = float.MaxValue;

        // Particles emitted since the later of Play and Clear.
        public int particleCount => (int)(rateOverTime * System.Math.Max(0, Time.time - System.Math.Max(clearedAt, playedAt)));

        public void Clear()
        {
            clearedAt = Time.time;
        }

        public void Play()
        {
            playedAt = Time.time;
        }

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;
            public float startSize { get => system.startSize; set => system.startSize = value; }
            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }
    }

    public class AudioClip : Object
    {
        // Seconds; set by whoever makes the clip.
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        float end = float.MinValue;

        // From Play until Stop or the clip's length has passed.
        public bool isPlaying => clip != null && Time.time < end;

        public void Play()
        {
            end = Time.time + (clip == null ? 0 : clip.length);
        }

        public void Stop()
        {
            end = float.MinValue;
        }
    }
}
