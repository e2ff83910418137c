// Sound (BGMManagerScript and the mixer) and the stand-alone scripts (ToolScene and the effect prefabs).
using System.IO;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SoundAndToolTests
{
    // LoadScene starts the music of the scene it sends the player to (the opening event and the tutorial floor for a
    // new game, the dungeon of the saved depth on a restart), the battle's stop button pauses and resumes it, and the saved
    // volume options reach the mixer.
    [Fact]
    public void MusicFollowsTheScenesAndTheVolumeOptions()
    {
        var dir = TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 5f));
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 60f));
        var bgm = GameObject.Find("BGMManager").GetComponent<AudioSource>();
        Assert.Equal("event2", bgm.clip.name);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("TutorialScene"), 5f));   // event 1 has no script
        Assert.Equal("dungeon1", bgm.clip.name);
        Assert.Equal(0f, bgm.time);
        Assert.True(TestGame.RunUntil(() => bgm.time > 0f, 4f));     // after its 3 s delay

        // a restart inside the dungeon's 25th floor, with the music at a quarter
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        SaveManagerScript.Save("GetData", new GetData { saveKbn = 1, layer = 25, hp = 100, sp = 50 });
        SaveManagerScript.Save("OptionData", new OptionData { bgm = 0.25f, se = 1f });
        PlayerPrefs.Save();
        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("BattleScene"), 60f));
        bgm = GameObject.Find("BGMManager").GetComponent<AudioSource>();
        Assert.Equal("dungeon3", bgm.clip.name);
        Assert.True(TestGame.RunUntil(() => bgm.time > 0f, 4f));
        var mixer = LoadObjScript.Instance.audiomixer;
        Assert.True(mixer.GetFloat("BGMVolume", out float volume));
        Assert.Equal(-12.04f, volume, 2);
        Assert.True(mixer.GetFloat("SEVolume", out volume));
        Assert.Equal(0f, volume, 2);

        // the gates' portals turn to the camera
        var portal = TestGame.Find("NextFloorGate").transform.Find("Portal");
        Assert.True(Vector3.Angle(portal.forward, Camera.main.transform.position - portal.position) < 1f);

        // pause and resume
        TestGame.Click("StopBattleButton");
        float paused = bgm.time;
        Engine.Run(0.5f);
        Assert.False(bgm.isPlaying);
        Assert.Equal(paused, bgm.time);
        TestGame.Click("StopBattleButton");
        Assert.True(bgm.isPlaying);
        Assert.True(bgm.time > paused);

        // the option box saves a new volume: the mixer follows at once
        CommonManagerScript.Instance.optData.bgm = 0f;
        CommonManagerScript.Instance.SaveOption();
        Assert.True(mixer.GetFloat("BGMVolume", out volume));
        Assert.Equal(-80f, volume, 2);

        // back in town on the next start: the town's music, and its marker spins
        SaveManagerScript.Save("GetData", new GetData { saveKbn = 0 });
        PlayerPrefs.Save();
        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 60f));
        Assert.Equal("town", GameObject.Find("BGMManager").GetComponent<AudioSource>().clip.name);
        GameObject.Find("Player").transform.position = SceneTable.TownCloset + new Vector3(0f, 0f, -4f);
        Engine.Run(0.1f);
        var marker = TestGame.Find("Marker").transform;                 // shown over the closet in reach
        float angle = marker.eulerAngles.y;
        Engine.Run(0.2f);
        Assert.NotEqual(angle, marker.eulerAngles.y);
    }

    // The tool scene's scripts log the server's accounts, download test.txt, lay the 20x20 grid, combine the
    // tiles, fade their texts and spin or end their effects; the effect prefabs end on their own, the Demon King's
    // wings flap. (The gates' portal and the town marker are checked on the way, in the music test.)
    [Fact]
    public void StandAloneScriptsDoWhatTheirCodeSays()
    {
        var dir = TestGame.Start();
        GameServerHost.Edit(s => s.Accounts.Add(new Account { User = new UserRow { SEQ = s.NextSeq(), ACCOUNT_CD = "tool01", NAME = "ツール", LV = 7 } }));
        SceneManager.LoadScene("ToolScene");
        Assert.True(TestGame.RunUntil(() => TestGame.Find("SlashEffect") != null, 1f));
        var slash = TestGame.Find("SlashEffect");
        var spear = TestGame.Find("SpearEffect");
        var screw = TestGame.Find("ScrewEffect");
        Assert.True(TestGame.RunUntil(() => Debug.Logged.Any(l => l.Contains("コード:tool01 名前:ツール 値:7"))
                                           && File.Exists(Path.Combine(dir, "test.txt")), 5f));
        Assert.Contains(Debug.Logged, l => l.Contains("download OK"));
        Assert.Equal("download OK", File.ReadAllText(Path.Combine(dir, "test.txt")).Trim().Split(": ").Last().TrimEnd('.'));

        Assert.Equal(400, Object.FindObjectsOfType<Transform>().Count(t => t.name == "wall7(Clone)"));
        Assert.Equal(400, Object.FindObjectsOfType<Transform>().Count(t => t.name == "floor6(Clone)"));

        var combined = GameObject.Find("MeshCombineTest");
        Assert.Equal(6 * 4, combined.GetComponent<MeshFilter>().mesh.vertexCount);
        Assert.Null(TestGame.Find("Tile1_1"));   // the combined tiles are hidden
        Assert.Equal(6 * 4, GameObject.Find("QuadCombine").GetComponent<MeshFilter>().mesh.vertexCount);
        Assert.Null(TestGame.Find("Quad2_3"));

        var fadeIn = TestGame.Find("FadeInText").GetComponent<Text>();
        var fadeOut = TestGame.Find("FadeOutText").GetComponent<Text>();
        Engine.Run(1f);
        Assert.InRange(fadeIn.color.a, 0.4f, 0.6f);
        Assert.InRange(fadeOut.color.a, 0.1f, 0.4f);

        // effects, made as their callers make them
        GameObject Make(string path) { return (GameObject)Object.Instantiate(Resources.Load(path)); }
        var death = Make("Prefabs/Effect/DeathEffect");
        var buff = Make("Prefabs/Effect/YellowBuff");
        var wing = Make("Prefabs/Event/maou").transform.Find("wing");           // the winged Demon King (event 57)
        float spearZ = spear.transform.eulerAngles.z, screwZ = screw.transform.eulerAngles.z;
        Engine.Step();
        Assert.Equal(345f, (spear.transform.eulerAngles.z - spearZ + 360f) % 360f, 1);   // -15 degrees a frame
        Assert.Equal(10f, (screw.transform.eulerAngles.z - screwZ + 360f) % 360f, 1);     // +10 degrees a frame
        Engine.Run(0.2f);
        Assert.NotEqual(0f, wing.Find("L1").localEulerAngles.y);
        Assert.NotEqual(0f, wing.Find("R1").localEulerAngles.y);
        Assert.True(death && buff);
        Assert.True(TestGame.RunUntil(() => !death && !buff, 3f));   // particles over
        Assert.False(slash);                                          // its animation over
        Assert.True(spear && screw && wing);                          // looping ones stay
    }
}
