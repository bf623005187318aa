// Stand-in for the Unity engine: audio and particle components that only keep state (nothing is heard or drawn).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    // isPlaying is true from Play() until Stop().
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // Counts particles emitted since the last Clear(); they never die on their own.
    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
        }

        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() => particleCount = 0;
        public void Emit(EmitParams emitParams, int count) => particleCount += count;
    }
}
