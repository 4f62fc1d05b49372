// Stand-in for the Unity engine (UnityEngine): Sprite, AudioClip, AudioSource, ParticleSystem, Animation, Animator (nothing drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    // Plays nothing: every clip it is asked to play (Play and PlayOneShot) is added to `played`.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, isPlaying;
        public List<AudioClip> played = new List<AudioClip>();
        public void Play() { isPlaying = true; played.Add(clip); }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => played.Add(clip);
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    // Records the names of the clips it was asked to play.
    public class Animation : Behaviour
    {
        public List<string> played = new List<string>();
        public bool Play(string animation) { played.Add(animation); return true; }
    }

    // Keeps the parameters it was given.
    public class Animator : Behaviour
    {
        [System.NonSerialized] public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Update(float deltaTime) { }
    }
}
