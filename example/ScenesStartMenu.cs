/*
 * Builds the start menu scene in code: camera, event system, a music manager with three audio
 * sources and its clips, and a canvas with the start buttons, an options panel and a loading
 * image. Each control is created before the component that holds it and is handed over as a named
 * field value through Add or Set. The closing lines hook the controls' change events to
 * SettingSaver and DropdownFPS.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

// Scene 0: the start menu, as the Unity scene holds it (blank art)
public static partial class Scenes
{
    public static void StartMenu()
    {
        // z = -10 is set on the camera after it is made, since Obj is only given x and y.
        Add<Camera>(Obj("Main Camera", tag: "MainCamera", x: 0, y: 0)).transform.localPosition = new Vector3(0, 0, -10);
        Obj("EventSystem").AddComponent<EventSystem>();

        // Music first: the menu's sounds go through it
        var music = Obj("MusicManager");
        Add<MusicManager>(music,
            ("introSource", Obj("IntroSource", music).AddComponent<AudioSource>()),
            ("loopSource", Obj("LoopSource", music).AddComponent<AudioSource>()),
            ("SFXSource", Obj("SFXSource", music).AddComponent<AudioSource>()),
            ("intro", Clip("LobbyIntro", 8f)), ("lobby", Clip("LobbyLoop", 30f)), ("game", Clip("GameLoop", 60f)),
            ("buttonPress", Clip("ButtonPress", 0.2f)), ("changeSlider", Clip("ChangeSlider", 0.1f)),
            ("sfxMixerGroup", new AudioMixerGroup()));

        var canvas = Obj("Canvas");
        var startScreen = Obj("StartScreen").AddComponent<StartScreen>();
        var play = Button("PlayButton", canvas, startScreen.StartGame);
        Button("OptionsButton", canvas, startScreen.Options);
        Button("QuitButton", canvas, startScreen.Quit);

        var options = Ui("OptionsMenu", canvas, false);
        var musicSlider = Ui("MusicSlider", options).AddComponent<Slider>();
        var sfxSlider = Ui("SFXSlider", options).AddComponent<Slider>();
        foreach (var slider in new[] { musicSlider, sfxSlider })
        {
            // Both volume sliders share the range -80 to 0, so a Slider clamps any value set on
            // them into it.
            slider.minValue = -80f;
            slider.maxValue = 0f;
        }
        var turningToggle = Ui("PreciseTurningToggle", options).AddComponent<Toggle>();
        var mouseToggle = Ui("MouseToggle", options).AddComponent<Toggle>();
        var dropdown = Ui("FPSDropdown", options).AddComponent<TMP_Dropdown>();
        // BackButton calls the same StartScreen.Options method as OptionsButton.
        var back = Button("BackButton", options, startScreen.Options);

        var loading = Image("LoadingScreen", canvas);
        // The loading image starts fully transparent (alpha 0) as well as disabled.
        loading.color = new Color(0, 0, 0, 0);
        loading.enabled = false;
        // StartScreen's references are set only here, after the options panel and back button
        // exist, since those are made after the StartScreen component.
        Set(startScreen, ("loadingScreen", loading), ("backButton", back), ("playButton", play), ("optionsMenu", options));

        var settings = Add<SettingSaver>(Obj("SettingSaver"), ("audioMixer", new AudioMixer()), ("musicSlider", musicSlider),
            ("SFXSlider", sfxSlider), ("turningToggle", turningToggle), ("mouseToggle", mouseToggle));
        var fps = Add<DropdownFPS>(Obj("DropdownFPS"), ("dropdown", dropdown));

        // What the scene wires the controls to
        musicSlider.onValueChanged.AddListener(_ => settings.SetMusicVolume());
        sfxSlider.onValueChanged.AddListener(_ => settings.SetSFXVolume());
        turningToggle.onValueChanged.AddListener(_ => settings.ChangeTurningToggle());
        mouseToggle.onValueChanged.AddListener(_ => settings.ChangeMouseToggle());
        dropdown.onValueChanged.AddListener(_ => fps.PlaySFX());
    }
}
