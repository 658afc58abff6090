using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void CompilingTextCyclesItsDotsOnUnscaledTime()
    {
        Do("button PlayButton", "wait 1.5");
        var compiling = GameObject.Find("GameCamera").transform.Find("Canvas/Compiling").gameObject;
        compiling.SetActive(true);
        Time.timeScale = 0f;
        var text = compiling.GetComponent<TMPro.TMP_Text>();
        Assert.Equal("Compiling Level.", text.text);
        Host.Wait(0.32f);
        Assert.Equal("Compiling Level.", text.text);
        Host.Wait(0.3f);
        Assert.Equal("Compiling Level..", text.text);
        Host.Wait(0.6f);
        Assert.Equal("Compiling Level.", text.text);
    }
}
