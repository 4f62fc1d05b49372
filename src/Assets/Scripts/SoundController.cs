/*
 * Plays the game's sounds from one object kept across scenes, where the first instance becomes
 * instance and survives scene loads. Effects go through a second AudioSource added in Awake and
 * play with PlayOneShot, each clip picked from an array by its enum value. The looping music uses
 * the object's own AudioSource. sndEnable, set by UpdateSetting, drops effects and holds the music
 * back without forgetting its clip.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Each enum's order is the index into its clip array, so reordering members or array entries
    /// plays the wrong clip.
    /// </summary>
    public enum Others { Ok, Cancel, hitfirst, sndBtnUp, game_over, Clearing, BgHome, Bg, Awardmarks }
    public enum Prop { dec1, add2, smash }
    public enum GifBox { box1, box2, box4 }

    public static SoundController instance;
    public AudioClip[] otherClips;  // one per Others, in its order
    public AudioClip[] propClips;   // one per Prop
    public AudioClip[] gifBoxClips; // one per GifBox
    public AudioClip[] comboClips;
    public AudioClip[] hitClips;
    public AudioClip readyClip;
    private AudioSource source;
    private AudioSource effects; // apart from the music: its volume would scale every effect
    private bool sndEnable = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
        source = GetComponent<AudioSource>();
        effects = gameObject.AddComponent<AudioSource>();
    }

    public void PlayOther(Others snd, float volume = 1) { Play(otherClips[(int)snd], volume); }
    public void PlayHit(int idx, float volume = 1) { Play(hitClips[idx], volume); }
    public void PlayCombo(int idx, float volume = 1) { Play(comboClips[idx], volume); }
    public void PlayProp(Prop snd, float volume = 1) { Play(propClips[(int)snd], volume); }
    public void PlayGifBox(GifBox snd, float volume) { Play(gifBoxClips[(int)snd], volume); }
    public void PlayGameStartReady() { Play(readyClip, 1); }

    void Play(AudioClip clip, float volume)
    {
        if (sndEnable)
            effects.PlayOneShot(clip, volume);
    }

    // The music keeps its clip while the sound is off and starts when it is turned on.
    public void PlayLoopingBg(Others snd, float volume)
    {
        AudioClip clip = otherClips[(int)snd];
        // Asking again for the music that is already playing returns here, with no restart and no
        // volume change.
        if (source.clip == clip && source.isPlaying)
            return;
        source.clip = clip;
        source.loop = true;
        source.volume = volume;
        if (sndEnable)
            source.Play();
    }

    public void UpdateSetting(bool enable)
    {
        sndEnable = enable;
        // Stop rewinds, so turning sound back on starts the music from its beginning.
        if (!enable)
            source.Stop();
        else if (source.clip != null && !source.isPlaying)
            source.Play();
    }
}
