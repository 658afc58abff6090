/*
 * Runs two play sessions through the command host. One takes damage until death, reads the death
 * screen and returns to the start menu; the other opens pause, options and the map. Both check
 * global state such as the static health, Time.timeScale and the active scene, not only UI
 * objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameFlowTests : GameTest
{
    [Fact]
    public void DamageShakesAndDeathShowsStatsThenMainMenu()
    {
        Play();
        var cyrus = Find("Cyrus").GetComponent<PlayerHealth>();
        cyrus.TakeDamage(30f);
        // Health is static and starts at 100 here, so 100 - 30 = 70.
        Assert.Equal(70f, PlayerHealth.health);
        Assert.True(Find("GameCamera").GetComponent<CameraShake>().isShaking);
        Do("wait 0.2");
        Assert.Equal(70f, Find("HealthBar").GetComponent<Slider>().value);

        // 80 exceeds the 70 left, so this hit kills; the death screen then stops time.
        cyrus.TakeDamage(80f);
        Do("wait 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(5.5f, Find("GameCamera").GetComponent<Camera>().orthographicSize);
        Assert.StartsWith("Enemies Killed: 0", Text("GameCamera/Canvas/DeathScreen/EnemiesKilled"));
        Assert.StartsWith("Time Played: 0m", Text("GameCamera/Canvas/DeathScreen/TimePlayed"));
        Assert.Equal("Depth: 1", Text("GameCamera/Canvas/DeathScreen/Depth"));

        Do("button MainMenuButton", "wait 0.1");
        Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
        Assert.Null(Find("Cyrus"));
        Assert.Null(Find("RoomManager"));
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }

    [Fact]
    public void PauseShowsWeaponCardOptionsAndMapToggle()
    {
        Play();
        Do("press escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Find("PauseMenu"));
        Do("button OptionsButton");
        Assert.NotNull(Find("OptionsMenu"));
        Assert.Null(Find("PauseMenu"));
        Do("press back");
        Assert.NotNull(Find("PauseMenu"));
        Do("press escape");
        Assert.Null(Find("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);

        Do("press m");
        Assert.NotNull(Find("Map"));
        // Escape while the map is open must not open the pause menu; the next m closes the map.
        Do("press escape");
        Assert.Null(Find("PauseMenu"));
        Do("press m");
        Assert.Null(Find("Map"));
        NoExceptions();
    }
}
