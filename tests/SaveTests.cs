/*
 * Checks that prepare data saved through SaveManagerScript outlives an engine reset: a fresh
 * random temp data folder starts with none, and a saved firstPlayKbn of 1 is flushed and read back
 * after a second reset.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void PrepareDataSurvivesARestart()
    {
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
        Engine.Reset();
        Assert.Null(SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData"));

        var data = new PrepareScript.PrepareData { firstPlayKbn = 1 };
        Assert.True(SaveManagerScript.Save("PrepareData", data));
        PlayerPrefs.Save();
        Engine.Reset();

        Assert.Equal(1, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
    }
}
