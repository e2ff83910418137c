// Story events ("EventScene": EventManagerScript starts EventNNNN for CommonManagerScript.eventNo) and the
// result ("ResultScene": ResultInitScript, ResultBackScript). A registered player comes from the real start (title →
// new game → LoadScene registers the account); the tests then set the state the game sets before it loads the scene
// (eventNo, or getData and the flags after a run) and load the scene through the scene table.
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    // ---------------------------------------------------------------- story events

    [Fact]
    public void EventsPlayFromTheirNumbersAndEndWhereTheirCodeSays()
    {
        string dir = Registered(fresh: true);

        // a floor event: actors appear and speak; a tap ends a line early; it ends in town, the event floor counted
        Play(6);
        Assert.NotNull(TestGame.Find("zombie(Clone)"));
        Assert.True(TestGame.RunUntil(() => TestGame.Texts().Contains("おい、知ってるか"), 5));
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Texts().Contains("なんだ？"), 2), "a tap did not advance the line");
        Assert.True(TapUntil(() => TestGame.SceneIs("MainScene"), 90), "event 6 did not end");
        Assert.Equal(2, DataManagerScript.Instance.userData.eventLayer);
        Assert.Equal(2, ServerUser().EVENT_LAYER);

        // a chain: event 34 (Radi spared) goes on to event 10
        Play(34);
        Assert.True(TapUntil(() => CommonManagerScript.Instance.eventNo == 10, 60));
        Engine.Run(0.5f);
        Assert.True(TestGame.SceneIs("EventScene"));
        Assert.NotNull(GameObject.Find("EventManager").GetComponent<Event0010>());

        // a pre-boss event from the game: a saved boss floor 5 (getData.saveKbn 2) restarts into event 32;
        // SkipButton ends it as its code does: preBossEventKbn 1 saved, the boss fight
        var get = DataManagerScript.Instance.getData;
        get.saveKbn = 2; get.layer = 5; get.hp = 100; get.sp = 50; get.elimCount = 300;
        SaveManagerScript.Save("GetData", get);
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        PlayerPrefs.Save();
        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 30), "no pre-boss event after the restart");
        Assert.Equal(32, CommonManagerScript.Instance.eventNo);
        Assert.True(TestGame.RunUntil(() => TestGame.Texts().Contains("よく来たな"), 10));
        Assert.Equal(-16f, TestGame.Find("boy1(Clone)").transform.position.z, 1);   // the hero has run to James
        TestGame.Click("SkipButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("BossScene"), 5));
        Assert.Equal(1, SaveManagerScript.Load<RecordData>("RecordData").preBossEventKbn);
    }

    // Every event script 6–77, played from its number: where its code sends the player (taps speed the lines).
    public static IEnumerable<object[]> EventNumbers() { return Enumerable.Range(6, 72).Select(n => new object[] { n }); }

    static readonly int[] FloorEvents = { 6, 7, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27,
        28, 29, 31, 36, 39, 42, 44, 45, 46, 47, 48, 49, 50, 51, 53, 54, 55 };
    static readonly Dictionary<int, int> BossEvents = new Dictionary<int, int> {
        { 32, 1 }, { 33, 2 }, { 35, 3 }, { 37, 4 }, { 38, 5 }, { 41, 6 }, { 43, 7 }, { 56, 8 } };
    static readonly Dictionary<int, int> NextEvent = new Dictionary<int, int> { { 34, 10 }, { 40, 11 }, { 52, 53 }, { 76, 2 } };

    [Theory]
    [MemberData(nameof(EventNumbers))]
    public void EachEventEndsWhereItsCodeSays(int no)
    {
        Registered();
        CommonManagerScript.Instance.browsingFlg = false;
        DataManagerScript.Instance.recData.preBossEventKbn = 0;
        int layer = DataManagerScript.Instance.userData.eventLayer, logged = Debug.Logged.Count;
        Play(no);
        Assert.True(GameObject.Find("EventManager").GetComponent("Event" + no.ToString("0000")) != null, "no script for " + no);
        int next = NextEvent.ContainsKey(no) ? NextEvent[no] : no >= 58 && no <= 74 ? no + 1 : 0;

        if (FloorEvents.Contains(no))
        {
            Assert.True(TapUntil(() => TestGame.SceneIs("MainScene"), 120), "not in town");
            Assert.Equal(layer + 1, ServerUser().EVENT_LAYER);
        }
        else if (BossEvents.ContainsKey(no))
        {
            Assert.True(TapUntil(() => TestGame.SceneIs("BossScene"), 120), "no boss fight");
            Assert.Equal(BossEvents[no], SaveManagerScript.Load<RecordData>("RecordData").preBossEventKbn);
        }
        else if (next > 0)
        {
            Assert.True(TapUntil(() => CommonManagerScript.Instance.eventNo == next, 120), "no event " + next);
            Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene") && GameObject.Find("EventManager") != null, 2));
            if (no == 76) Assert.Equal(4, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
        }
        else if (no == 8)   // the review box, shown over the event; its OK counts the floor and goes to town
        {
            Assert.True(TapUntil(() => TestGame.Find("OkButton") != null, 120), "no review box");
            TestGame.Click("OkButton");
            Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 10), "not in town");
            Assert.Equal(layer + 1, ServerUser().EVENT_LAYER);
        }
        else if (no == 57)
            Assert.True(TapUntil(() => TestGame.SceneIs("BossScene"), 120), "no fight with the Demon King");
        else if (no == 75)
            Assert.True(TapUntil(() => TestGame.SceneIs("MainScene"), 120), "not in town");
        else if (no == 77)
        {
            Assert.True(TapUntil(() => TestGame.SceneIs("BattleScene"), 120), "not in the dungeon");
            Assert.Equal(0, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
        }
        else if (no == 30)  // its script ends without a way out: only SkipButton ends it (as a floor event)
        {
            Assert.False(TapUntil(() => !TestGame.SceneIs("EventScene"), 5));
            TestGame.Click("SkipButton");
            Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 5));
        }
        else Assert.Fail("no ending known for event " + no);
        Assert.DoesNotContain(Debug.Logged.Skip(logged), l => l.StartsWith("Exception"));   // its actors' moves included
    }

    // SkipButton: a tap on it does not advance a line (CommonManagerScript.IsEventButton); clicked, it ends the event
    // the way the event ends. The ending's events (58–75) hide it.
    [Fact]
    public void SkipButtonEndsAnEventAsItsOwnEndingDoes()
    {
        Registered();
        int layer = DataManagerScript.Instance.userData.eventLayer;
        Play(6);
        Assert.True(TestGame.RunUntil(() => TestGame.Texts().Contains("おい、知ってるか"), 5));
        Input.Tap(TestGame.Find("SkipButton").transform.position);
        Engine.Run(0.5f);
        Assert.Contains("おい、知ってるか", TestGame.Texts());
        TestGame.Click("SkipButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 5), "skip did not end the floor event");
        Assert.Equal(layer + 1, ServerUser().EVENT_LAYER);

        Play(43);
        TestGame.Click("SkipButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("BossScene"), 5));
        Assert.Equal(7, SaveManagerScript.Load<RecordData>("RecordData").preBossEventKbn);

        Play(60);
        Assert.Null(TestGame.Find("SkipButton"));
    }

    // Event numbers without a script: the first-play steps (1 → tutorial, 2 → 3 → 4 → 5 → 77, each saving where a
    // restart resumes) and the town returns (78–80), one second after the scene starts.
    [Fact]
    public void EventsWithoutScriptGoOnToTheNextStep()
    {
        Registered();
        Play(1);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("TutorialScene"), 5));
        Assert.Equal(2, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
        Play(3);
        Assert.True(TestGame.RunUntil(() => CommonManagerScript.Instance.eventNo == 4, 5));
        Assert.Equal(6, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
        Play(5);
        Assert.True(TestGame.RunUntil(() => CommonManagerScript.Instance.eventNo == 77, 5));
        Play(79);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 5));
    }

    // Replays from the Inn (browsingFlg): every event ends in town and the event floor is not counted again.
    [Fact]
    public void ReplayedEventsEndInTown()
    {
        Registered();
        int layer = ServerUser().EVENT_LAYER;
        int kbn = SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn;
        foreach (int no in new[] { 7, 8, 77, 2 })
        {
            CommonManagerScript.Instance.browsingFlg = true;
            Play(no);
            Assert.True(TapUntil(() => TestGame.SceneIs("MainScene"), 90), "replay of " + no + " did not end in town");
            Assert.False(CommonManagerScript.Instance.browsingFlg);
            Assert.Equal(SceneManagerScript.SceneType.browsing, SceneManagerScript.Instance.sceneType);
        }
        Assert.Equal(layer, ServerUser().EVENT_LAYER);
        Assert.Equal(kbn, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
    }

    // The Inn's list index / the event floor → the event (CommonManagerScript.SetEvent): the first-play events
    // (-3..0), one event per floor (boss-defeat events on floors 5, 10, ... 40), the ending (41), past it: none (78).
    [Fact]
    public void EventFloorsMapToTheirEvents()
    {
        Registered();
        var cm = CommonManagerScript.Instance;
        var expect = new Dictionary<int, int> { { -3, 1 }, { 0, 4 }, { 1, 7 }, { 5, 40 }, { 10, 34 }, { 15, 36 }, { 20, 51 },
            { 25, 39 }, { 30, 42 }, { 35, 54 }, { 40, 58 }, { 41, 59 }, { 42, 78 } };
        foreach (var e in expect)
        {
            cm.SetEvent(e.Key);
            Assert.Equal(e.Value, cm.eventNo);
        }
    }

    // ---------------------------------------------------------------- the result

    // After an escape from floor 3: the tally is shown, sent (update_result2.php), the weapon and accessory lists are
    // reloaded; the hero levels up twice (25 exp from Lv 1: 10 + 11 needed); back → the town.
    [Fact]
    public void ResultTalliesTheRunAndLeadsBackToTown()
    {
        Registered();
        AfterRun(escaped: true, boss: false, layer: 3);
        DataManagerScript.Instance.getData.itemList.Add(new Item { type = 6, seq = 1, num = 1, name = "HPの魂" });
        DataManagerScript.Instance.getData.itemList.Add(new Item { type = 6, seq = 2, num = 1, name = "SPの魂" });
        int weapons = WeaponRows();
        SceneManager.LoadScene("ResultScene");
        var init = RunResult();

        string screen = TestGame.Texts();
        Assert.Contains("25 EXP", screen);
        Assert.Contains("300 Gold", screen);
        Assert.Contains("5 SS", screen);
        Assert.Contains("鉄鉱石 × 3", screen);
        Assert.Contains("ショートソード", screen);
        Assert.Equal("Lv 3", GameObject.Find("UserResult").transform.Find("Lv").GetComponent<UnityEngine.UI.Text>().text);

        var u = ServerUser();
        Assert.Equal(1300, u.GOLD);
        Assert.Equal(55, u.SOUL);
        Assert.Equal((3, 4, 14), (u.LV, u.EXP, u.TARGET_EXP));
        Assert.Equal(weapons + 1, WeaponRows());
        Assert.Equal(WeaponRows(), DataManagerScript.Instance.weaponData.Count);
        Assert.Equal(3, DataManagerScript.Instance.userData.lv);
        // the main soul and its weapon level up the same way (Lv 1, 10 to go); the weapon list comes back with it
        var soul = DataManagerScript.Instance.soulData.Single(s => s.seq == DataManagerScript.Instance.userData.soulSeq);
        Assert.Equal((3, 4, 14), (soul.lv, soul.exp, soul.targetExp));
        int serverSoulLv = 0;
        GameServerHost.Edit(s => serverSoulLv = s.Accounts.Find(a => a.User.SEQ == userSeq).Souls.Find(x => x.SEQ == soul.seq).LV);
        Assert.Equal(3, serverSoulLv);
        var weapon = DataManagerScript.Instance.weaponData.Single(w => w.seq == soul.weaponSeq);
        Assert.Equal((3, 4, 14), (weapon.lv, weapon.exp, weapon.targetExp));
        var items = DataManagerScript.Instance.itemData;   // the two new kinds: each its own number
        Assert.Equal(items.Count, items.Select(i => i.seq).Distinct().Count());

        TestGame.Click("BackButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene"), 5));
        Assert.Equal(0, DataManagerScript.Instance.getData.gold);
    }

    // A death halves the exp, keeps no gold or finds ("獲得無し"), counts the death; the level rule uses the halved exp.
    // A boss floor left by the exit with its event unseen leads to that event; during the first play (kbn 8), to 79.
    [Fact]
    public void ResultBranchesDeathBossEventAndFirstPlay()
    {
        Registered();
        AfterRun(escaped: false, boss: false, layer: 2);
        int dies = DataManagerScript.Instance.recData.dieNum;
        SceneManager.LoadScene("ResultScene");
        RunResult();
        Assert.Contains("12 EXP", TestGame.Texts());
        Assert.Contains("獲得無し", TestGame.Texts());
        var u = ServerUser();
        Assert.Equal((2, 1000, 2), (u.LV, u.GOLD, u.EXP));
        Assert.Equal(dies + 1, DataManagerScript.Instance.recData.dieNum);

        int eventLayer = DataManagerScript.Instance.userData.eventLayer;
        AfterRun(escaped: true, boss: true, layer: eventLayer);
        SceneManager.LoadScene("ResultScene");
        RunResult();
        TestGame.Click("BackButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 5));
        CommonManagerScript.Instance.SetEvent(eventLayer);
        int expected = CommonManagerScript.Instance.eventNo;
        Engine.Step();
        Assert.True(GameObject.Find("EventManager").GetComponent("Event" + expected.ToString("0000")) != null);

        AfterRun(escaped: true, boss: false, layer: 1);
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 8 });
        SceneManager.LoadScene("ResultScene");
        RunResult();
        TestGame.Click("BackButton");
        Assert.True(TestGame.RunUntil(() => CommonManagerScript.Instance.eventNo == 79 && TestGame.SceneIs("EventScene"), 5));
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
    }

    // The state EndManager leaves for the result: the run's finds in getData, escapeFlg/bossFlg, the floor.
    static void AfterRun(bool escaped, bool boss, int layer)
    {
        var get = DataManagerScript.Instance.getData;
        get.exp = 25; get.gold = 300; get.soul = 5;
        get.itemList.Clear(); get.weaponList.Clear(); get.accList.Clear();
        get.itemList.Add(new Item { type = 1, seq = 1, num = 2, name = "鉄鉱石" });
        get.itemList.Add(new Item { type = 1, seq = 1, num = 1, name = "鉄鉱石" });
        get.weaponList.Add(new Weapon { seq = 1, rare = 2, name = "ショートソード" });
        CommonManagerScript.Instance.escapeFlg = escaped;
        CommonManagerScript.Instance.bossFlg = boss;
        CommonManagerScript.Instance.cmpNum = -1;
        DataManagerScript.Instance.userData.escapeLayer = layer;
    }

    static ResultInitScript RunResult()
    {
        Engine.Step();
        var init = GameObject.Find("ResultInit").GetComponent<ResultInitScript>();
        Assert.True(TestGame.RunUntil(() => init.updateCompFlg, 10), "the result was not sent");
        Engine.Run(4f);   // the gauge
        return init;
    }

    static int WeaponRows()
    {
        int n = 0;
        GameServerHost.Edit(s => n = s.Accounts.Find(a => a.User.SEQ == userSeq).Weapons.Count);
        return n;
    }

    // ---------------------------------------------------------------- helpers

    static int userSeq = -1;

    // A player registered through the real start; kept for the next test while the engine still holds it.
    static string dataDir;
    static string Registered(bool fresh = false)
    {
        if (!fresh && userSeq > 0 && DataManagerScript.Instance != null && LoadObjScript.Instance != null
            && DataManagerScript.Instance.userData?.seq == userSeq)
        {
            Engine.Step();   // the scene the last test ended in starts (and sets its state) before this test sets its own
            return dataDir;
        }
        dataDir = TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10), "no new game button");
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30), "the game did not load");
        userSeq = DataManagerScript.Instance.userData.seq;
        return dataDir;
    }

    static void Play(int no)
    {
        CommonManagerScript.Instance.eventNo = no;
        SceneManager.LoadScene("EventScene");
        Engine.Step();
        Engine.Step();
    }

    // A player tapping the screen (not the SkipButton) until the condition holds.
    static bool TapUntil(Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            if (condition()) return true;
            Input.Tap(new Vector2(600, 300));
            Engine.RunUntil(condition, 0.3f);
        }
        return condition();
    }

    static UserRow ServerUser()
    {
        UserRow u = null;
        GameServerHost.Edit(s => u = s.Accounts.Find(a => a.User.SEQ == userSeq).User);
        return u;
    }
}
