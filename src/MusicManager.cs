/*
 * Plays audio on three sources. musicSource repeats the single music clip, soundSource plays
 * one-shot effects and voices, and loopSource holds one repeating sound at a time. Clips are
 * loaded by name from Resources under Sounds each time they are needed. While the component is
 * enabled, the broker's music, sound, loop and voice messages drive these methods.
 */
using UniRx;
using UnityEngine;

/// <summary>
/// Plays the music, the sounds and Marie's voices by name, from Resources/Sounds. Kept across
/// scenes; the music's on/off choice is saved as "IsMusicOn".
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;

    public AudioSource musicSource;
    public AudioSource soundSource;
    public AudioSource loopSource;

    private CompositeDisposable disposables;

    void Awake()
    {
        // A later copy of the kept object gives way to the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // A missing key counts as on, as MenuView reads it.
        if (PlayerPrefs.GetInt("IsMusicOn", 1) == 1)
        {
            PlayMusic();
        }
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_SWITCH_MUSIC).Subscribe(msg => SwitchMusic((bool)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_PLAY_SOUND).Subscribe(msg => PlaySound((string)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_PLAY_CONT_SOUND).Subscribe(msg => PlayLoop((string)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_STOP_CONT_SOUND).Subscribe(_ => loopSource.Stop()).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_PLAY_SUCCESS_SOUND).Subscribe(_ => PlaySuccessVoice()).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_PLAY_FAIL_SOUND).Subscribe(_ => PlayFailVoice()).AddTo(disposables);
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    void SwitchMusic(bool isMusicOn)
    {
        // The choice is saved before it is acted on, so a later Start follows it.
        PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
        if (isMusicOn)
        {
            PlayMusic();
        }
        else
        {
            musicSource.Stop();
        }
    }

    void PlayMusic()
    {
        // Each call reloads the clip and restarts it from the beginning.
        musicSource.clip = Resources.Load<AudioClip>("Sounds/Music");
        musicSource.loop = true;
        musicSource.Play();
    }

    void PlayLoop(string soundName)
    {
        // Stopping first means a new loop replaces the old one, so only one repeating sound plays.
        loopSource.Stop();
        loopSource.clip = Resources.Load<AudioClip>("Sounds/" + soundName);
        loopSource.loop = true;
        loopSource.Play();
    }

    /// <summary>
    /// An empty name plays nothing.
    /// </summary>
    public void PlaySound(string soundName)
    {
        if (string.IsNullOrEmpty(soundName))
        {
            return;
        }
        // PlayOneShot lets sounds overlap on the one source without cutting each other off.
        soundSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + soundName));
    }

    public void PlaySuccessVoice()
    {
        // The integer Random.Range excludes its upper bound, so it returns 0 or 1 and each voice
        // plays about half the time.
        PlaySound(Random.Range(0, 2) == 0 ? "Voice_klass" : "Voice_ura");
    }

    public void PlayFailVoice()
    {
        PlaySound("Voice_Ne_Beda");
    }
}
