/*
 * Plays looping background music and one-shot sound effects through two AudioSources that the
 * first instance adds to itself in Awake and keeps across scene loads, while any later copy
 * destroys itself. Callers reach it through the static Instance, and the named helpers pass their
 * clip to PlaySfx.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioClip backgroundMusic;
    public AudioClip clickSound;
    public AudioClip purchaseSound;
    public AudioClip virusDeathSound;

    private AudioSource musicSource;
    private AudioSource sfxSource;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            musicSource = gameObject.AddComponent<AudioSource>();
            sfxSource = gameObject.AddComponent<AudioSource>();

            musicSource.loop = true;
            musicSource.playOnAwake = true;
            sfxSource.playOnAwake = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        PlayMusic(backgroundMusic);
    }

    public void PlayMusic(AudioClip clip)
    {
        if (clip == null) return;

        musicSource.clip = clip;
        musicSource.Play();
    }

    public void PlaySfx(AudioClip clip)
    {
        if (clip == null) return;

        // PlayOneShot lets several effects overlap on one source without replacing its clip.
        sfxSource.PlayOneShot(clip);
    }
    
    public void PlayPurchase()
    {
        PlaySfx(purchaseSound);
    }
    public void PlayClick()
    {
        PlaySfx(clickSound);
    }
    public void PlayVirusDeath()
    {
        PlaySfx(virusDeathSound);
    }
}
