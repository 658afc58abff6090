/*
 * Plays menu and game music and one-shot sound effects through a single instance that survives
 * scene loads. Static methods forward to that instance and do nothing when none exists. Lobby
 * music plays the intro once, then schedules the looping lobby clip to begin exactly when the
 * intro ends. Game music replaces both sources. Each sound effect gets a temporary GameObject that
 * is destroyed after its clip finishes.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    private static MusicManager instance;
    
    [Header("---------- Audio Sources ----------")]
    public AudioSource introSource;
    public AudioSource loopSource;
    public AudioSource SFXSource;
    
    [Header("---------- Clips ----------")] 
    public AudioClip intro;
    public AudioClip lobby;
    public AudioClip game;
    
    [Header("---------- Menu Clips ----------")]
    public AudioClip buttonPress;
    public AudioClip changeSlider;
    
    private bool playingGameMusic;
    
    private void Awake()
    {
        // A copy created by a reloaded scene destroys itself, so the first instance and its
        // playing audio are kept.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        SwitchToLobbyMusic();
    }
    
    private void StopMusic()
    {
        introSource.Stop();
        loopSource.Stop();
    }

    private void SwitchToGameMusic()
    {
        // Stops repeated calls from restarting the game track. SwitchToLobbyMusic clears the flag.
        if (playingGameMusic) return;
        
        playingGameMusic = true;
        
        StopMusic();
        
        loopSource.clip = game;
        loopSource.loop = true;
        loopSource.Play();
    }
    
    private void SwitchToLobbyMusic()
    {
        playingGameMusic = false;
        
        StopMusic();
        
        introSource.clip = intro;
        introSource.loop = false;
        introSource.Play();
        
        loopSource.clip = lobby;
        loopSource.loop = true;
        
        // Scheduling on the audio DSP clock keeps the intro and loop gapless. For example, dspTime
        // 10.0 with a 4.5-second intro starts the loop at 14.5.
        double dspTime = AudioSettings.dspTime + intro.length;
        loopSource.PlayScheduled(dspTime);
    }
    
    private void PlaySound(AudioClip clip, float pitch)
    {
        GameObject tempAudio = new GameObject("TempAudio");
        AudioSource audioSource = tempAudio.AddComponent<AudioSource>();

        // Routes effects through the SFX mixer group, so the volume set on the mixer's SFX
        // parameter applies to them.
        audioSource.outputAudioMixerGroup = sfxMixerGroup;
        audioSource.clip = clip;
        audioSource.pitch = pitch;
        audioSource.Play();
        
        // The lifetime is scaled by pitch because pitch changes playback speed. A 2-second clip at
        // pitch 0.5 lasts 4 seconds.
        Destroy(tempAudio, clip.length / pitch);
    }

    [SerializeField] private UnityEngine.Audio.AudioMixerGroup sfxMixerGroup;

    public static void SwitchToMusic(string musicType)
    {
        if (instance != null)
        {
            // Any string other than "Game", "Lobby" or "Stop" is ignored.
            if (musicType == "Game")
            {
                instance.SwitchToGameMusic();
            }
            else if (musicType == "Lobby")
            {
                instance.SwitchToLobbyMusic();
            }
            else if (musicType == "Stop")
            {
                instance.StopMusic();
            }
        }
    }
    
    public static void PlaySFX(AudioClip audio, float min, float max)
    {
        if (instance != null)
        {
            instance.PlaySound(audio, Random.Range(min, max));
        }
    }

    //Menu Sounds; isButton is only for both Options menu and Start menu
        //True: Button Press; False: Changing Slider
    public static void MenuSFX(bool isButton)
    {
        if (instance != null)
        {
            instance.PlayMenuSound(isButton);
        }
    }

    private void PlayMenuSound(bool isButton)
    {
        if (isButton)
        {
            // The integer overload of Random.Range with equal bounds returns 1, so menu sounds
            // always play at normal pitch.
            PlaySound(buttonPress, Random.Range(1, 1));
            return ;
        }
        
        PlaySound(changeSlider, Random.Range(1, 1));
    }
}
