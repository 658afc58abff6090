/*
 * Drives the start menu: options navigation, the loading screen fading into the Game scene,
 * quitting, and the sound, cursor and frame-rate settings. Settings go to the per-test prefs file,
 * so a second Host.Start in the same test reloads what the first run saved. Mixer values are read
 * from the SettingSaver's private mixer, not from the sliders.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The mixer field is private, so it is read by reflection from the live SettingSaver.
    /// </summary>
    static AudioMixer Mixer() => (AudioMixer)typeof(SettingSaver).GetField("audioMixer", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetValue(Find("SettingSaver").GetComponent<SettingSaver>());

    static float Mix(string name)
    {
        Mixer().GetFloat(name, out float value);
        return value;
    }

    [Fact]
    public void StartMenuOpensOptionsPlaysAndQuits()
    {
        Do("button OptionsButton");
        Assert.NotNull(Find("OptionsMenu"));
        Do("press back");
        Assert.Null(Find("OptionsMenu"));
        Do("button OptionsButton", "button BackButton");
        Assert.Null(Find("OptionsMenu"));

        Do("button PlayButton", "wait 0.5");
        var loading = Find("LoadingScreen").GetComponent<Image>();
        Assert.True(loading.enabled);
        // Half a second into the fade the overlay is partly opaque; after another 0.6 s the Game
        // scene is active.
        Assert.InRange(loading.color.a, 0.3f, 0.7f);
        Do("wait 0.6");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);

        Host.Start();
        Do("button QuitButton");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SettingsApplyAndAreLoadedOnRestart()
    {
        Do("button OptionsButton", "slider MusicSlider -30", "slider SFXSlider -60", "toggle MouseToggle on",
            "toggle PreciseTurningToggle on", "dropdown FPSDropdown 1");
        Assert.Equal(-30f, Mix("Music"));
        // -60 is below the mute threshold, so SFX is stored as -80 rather than -60.
        Assert.Equal(-80f, Mix("SFX"));
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(60, Application.targetFrameRate);

        Host.Start();
        Assert.Equal(-30f, Mix("Music"));
        Assert.Equal(-80f, Mix("SFX"));
        Assert.Equal(-30f, GameObject.Find("Canvas").transform.Find("OptionsMenu/MusicSlider").GetComponent<Slider>().value);
        Assert.True(GameObject.Find("Canvas").transform.Find("OptionsMenu/MouseToggle").GetComponent<Toggle>().isOn);
        Assert.True(GameObject.Find("Canvas").transform.Find("OptionsMenu/PreciseTurningToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, PlayerPrefs.GetInt("MouseDisabled"));
    }

    [Fact]
    public void VolumeBelowMinusFiftyMutes()
    {
        Do("button OptionsButton", "slider MusicSlider -50");
        Assert.Equal(-50f, Mix("Music"));
        // -50 is still kept as is, while -50.5 crosses the threshold, and both the mixer and the
        // saved value become -80.
        Do("slider MusicSlider -50.5");
        Assert.Equal(-80f, Mix("Music"));
        Assert.Equal(-80f, PlayerPrefs.GetFloat("MusicVolume"));
    }
}
