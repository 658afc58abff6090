/*
 * Restores saved options on Start. Saved volumes are loaded into the sliders and pushed to the
 * audio mixer's exposed parameters. Saved toggle states are loaded into the toggles, and missing
 * settings get defaults. The public Set and Change methods handle later UI changes, save each
 * value to PlayerPrefs and play a menu sound. loadingPrefs stays true during Start so that changes
 * made while loading make no sound.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingSaver : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider SFXSlider;
    
    [SerializeField] private Toggle turningToggle;
    [SerializeField] private Toggle mouseToggle;
    
    /// <summary>
    /// Starts true so Start can set slider and toggle values before any change handler plays audio.
    /// </summary>
    private bool loadingPrefs = true;

    private void Start()
    {
        //Volume
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            LoadMusicVolume();
        }
        else
        {
            // With no saved value, the slider's current value is applied to the mixer and saved as
            // the first stored value.
            ApplyMusicVolume(musicSlider.value);
        }
        
        if (PlayerPrefs.HasKey("SFXVolume"))
        {
            LoadSFXVolume();
        }
        else
        {
            ApplySFXVolume(SFXSlider.value);
        }
        
        
        //High Accuracy
        if (PlayerPrefs.HasKey("PreciseTurning"))
        {
            LoadTurningToggle();
        }
        else
        {
            // Only the default is saved here. The toggle is left as it is.
            PlayerPrefs.SetInt("PreciseTurning", 0);
        }

        if (PlayerPrefs.HasKey("MouseDisabled"))
        {
            LoadMouseToggle();
        }
        else
        {
            PlayerPrefs.SetInt("MouseDisabled", 0);
        }

        loadingPrefs = false;
    }

    //Volume
    private void ApplyMusicVolume(float volume)
    {
        // Values below -50 drop to -80, so the low end of the slider mutes rather than being just
        // quiet. A slider value of -60 becomes -80, and that value goes to both the mixer and
        // PlayerPrefs.
        if (volume < -50) volume = -80;
        audioMixer.SetFloat("Music", volume);
        
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }
    
    private void ApplySFXVolume(float volume)
    {
        if (volume < -50) volume = -80;
        audioMixer.SetFloat("SFX", volume);
        
        PlayerPrefs.SetFloat("SFXVolume", volume);
    }

    
    //Make it so loading data doesn't call the changing value function
    public void SetMusicVolume()
    {
        // Returns early while loading, which skips both the slider sound and the save.
        if (loadingPrefs)
            return;
        float volume = musicSlider.value;
        
        MusicManager.MenuSFX(false);
        ApplyMusicVolume(volume);
    }
    
    public void SetSFXVolume()
    {
        if (loadingPrefs)
            return;
        float volume = SFXSlider.value;
        
        MusicManager.MenuSFX(false);
        ApplySFXVolume(volume);
    }
    
    private void LoadMusicVolume()
    {
        float loadedMusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        
        musicSlider.value = loadedMusicVolume;
        ApplyMusicVolume(loadedMusicVolume);
    }
    
    private void LoadSFXVolume()
    {
        float loadedSFXVolume = PlayerPrefs.GetFloat("SFXVolume");
        
        SFXSlider.value = loadedSFXVolume;
        ApplySFXVolume(loadedSFXVolume);
    }

    
    //High Accuracy / Precise Turning
    public void ChangeTurningToggle()
    {
        if (!loadingPrefs)
            MusicManager.MenuSFX(true);
        
        // Stored as 1 or 0 because PlayerPrefs has no boolean type.
        PlayerPrefs.SetInt("PreciseTurning", turningToggle.isOn ? 1 : 0);
    }

    private void LoadTurningToggle()
    {
        // Any stored value other than 1 reads as off.
        turningToggle.isOn = PlayerPrefs.GetInt("PreciseTurning") == 1;
    }


    public void ChangeMouseToggle()
    {
        if (!loadingPrefs)
            MusicManager.MenuSFX(true);
        
        PlayerPrefs.SetInt("MouseDisabled", mouseToggle.isOn ? 1 : 0);

        // Reads back the value just written, so the cursor state always matches what was saved.
        if (PlayerPrefs.GetInt("MouseDisabled") == 1)
        {
            Cursor.visible = false;
            // A locked, hidden cursor stays at the screen center, which keeps the mouse from
            // acting on the game.
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        loadingPrefs = false;
    }

    private void LoadMouseToggle()
    {
        mouseToggle.isOn = PlayerPrefs.GetInt("MouseDisabled") == 1;
    }
}
