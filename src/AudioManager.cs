using UnityEngine;

public enum SoundEffects {
    SelectBtn,
    BuyBtn,
    Gates,
    Shot,
    Kill,
    HitIn,
    Blading
}

/// <summary>
/// Plays the sound effects on one source and the music on another, one clip per SoundEffects
/// value, and keeps both quiet while the player's sound setting is off.
/// </summary>
public class AudioManager : MonoBehaviour {

    public static AudioManager Instance;

    [SerializeField] AudioSource effectsSource;
    [SerializeField] AudioSource musicSource;
    [SerializeField] AudioClip[] effectClips;

    public bool IsSoundMute {
        get { return PlayerPrefs.GetInt("SoundMute", 0) == 1; }
    }

    void Awake() {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        SetActiveSoundEffectsAndMusic(true);
    }

    public void PlaySoundEffect(SoundEffects effect) {
        if (!effectsSource.mute) {
            effectsSource.PlayOneShot(effectClips[(int)effect]);
        }
    }

    public void SetActiveSoundEffectsAndMusic(bool active) {
        effectsSource.mute = !active || IsSoundMute;
        musicSource.mute = !active || IsSoundMute;
    }
}
