// Battle: the hero, the companion, the dungeon floors and the tutorial, through the scene table,
// the prefab and animator data and the server stand-in. A battle is reached from the start: a new game
// registers an account (server stand-in: a new account stands at dungeon layer 1), loading fills the DataManager,
// then "BattleScene" is loaded.
using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    // ---- helpers ----
    static string NewGame()
    {
        var dir = TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 10), "no FirstPlayBox");
        TestGame.Click("NewGameButton");
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30), "loading did not finish");
        return dir;
    }

    static Player EnterFloor(string scene = "BattleScene")
    {
        SceneManager.LoadScene(scene);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs(scene) && TestGame.Find("Player") != null, 5));
        Engine.Run(0.2f);
        return TestGame.Find("Player").GetComponent<Player>();
    }

    // A finger on the screen: down at `from`, moved to `to`, held there `seconds`, lifted.
    static void Stick(Vector2 from, Vector2 to, float seconds, Action whileHeld = null)
    {
        int frames = (int)(seconds / Engine.FrameTime);
        Input.AddTouch(from, TouchPhase.Began, 0, 0);
        for (int i = 1; i <= frames; i++) Input.AddTouch(to, TouchPhase.Moved, 0, i);
        Input.AddTouch(to, TouchPhase.Ended, 0, frames + 1);
        Engine.Run(seconds * 0.5f);
        whileHeld?.Invoke();
        Engine.Run(seconds * 0.5f + 0.2f);
    }

    static string[] ScreenTexts()
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();
    }

    static Character NearestEnemy(GameObject from)
    {
        return GameObject.FindGameObjectsWithTag("EnemyParent").Select(g => g.GetComponent<Character>())
            .Where(c => c != null && c.chrParam.hp > 0)
            .OrderBy(c => Vector3.Distance(c.transform.position, from.transform.position)).FirstOrDefault();
    }

    // ---- the hero ----
    [Fact]
    public void HeroMovesWithTheStickAttacksAndUsesASkill()
    {
        NewGame();
        var hero = EnterFloor();
        Assert.Equal(hero.chrParam.maxHp, hero.chrParam.hp);

        // the left stick pushed left (the barrel stands ahead): the stick shows and the hero runs left
        var x0 = hero.transform.position.x;
        Stick(new Vector2(200, 300), new Vector2(100, 300), 0.5f, () => Assert.NotNull(TestGame.Find("Controller2")));
        Assert.True(hero.transform.position.x < x0 - 2f, "hero did not run: " + hero.transform.position);
        Assert.Null(TestGame.Find("Controller1"));

        // an enemy closes in; taps on the right attack until it is hurt, and its damage number shows
        Character enemy = null;
        int hp = 0;
        for (int i = 0; i < 10 && (enemy == null || enemy.chrParam.hp == hp); i++)
        {
            Assert.True(TestGame.RunUntil(() => (enemy = NearestEnemy(hero.gameObject)) != null
                && Vector3.Distance(enemy.transform.position, hero.transform.position) < 3.5f, 20), "no enemy came");
            hp = enemy.chrParam.hp;
            TestGame.Tap(900, 300);
            Engine.Run(0.3f);
        }
        Assert.True(enemy.chrParam.hp < hp, "the attack did not hurt");
        Assert.Contains(TestGame.Find("MainPanel").GetComponentsInChildren<Text>(), t => t.name == "DmgText(Clone)" && int.TryParse(t.text, out _));

        // a swipe up on the right: skill 1 of the short sword (構え) costs 25% of the SP and shows its name
        int sp = hero.chrParam.sp;
        Stick(new Vector2(900, 200), new Vector2(900, 400), 0.2f);
        Assert.Equal(sp - hero.chrParam.maxSp * 25 / 100, hero.chrParam.sp);
        Assert.Contains("構え", ScreenTexts());
        Assert.Equal(15, hero.chrParam.guardStance);
    }

    [Fact]
    public void PauseStopsTheFloorAndTheCameraLooksAround()
    {
        NewGame();
        EnterFloor();
        Assert.Null(TestGame.Find("CameraButton"));
        TestGame.Click("StopBattleButton");
        Assert.Equal(0f, Time.timeScale);
        TestGame.Click("CameraButton");
        Assert.NotNull(TestGame.Find("CameraController"));
        Assert.Null(TestGame.Find("ChrCamera"));
        Assert.Null(TestGame.Find("MainPanel"));
        TestGame.Click("CameraButton");
        Assert.NotNull(TestGame.Find("ChrCamera"));
        Assert.NotNull(TestGame.Find("MainPanel"));
        TestGame.Click("StopBattleButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(TestGame.Find("CameraButton"));
    }

    // ---- the companion ----
    [Fact]
    public void CompanionFollowsFightsAndTalks()
    {
        // an account whose second soul (剣士) carries the long sword: the server rows, then a restart loads them
        var dir = NewGame();
        var cd = SaveManagerScript.Load<AccountData>("AccountData").accountCd;
        GameServerHost.Edit(s =>
        {
            var a = s.Accounts.Find(x => x.User.ACCOUNT_CD == cd);
            a.Souls.Find(x => x.SOUL_SEQ == 2).WEAPON_SEQ = a.Weapons.Find(w => w.WEAPON_SEQ == 2).SEQ;
        });
        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => DataManagerScript.Instance.loadFlg, 30));
        // the town's invite leaves the companion's index in CommonManagerScript.cmpNum
        CommonManagerScript.Instance.cmpNum = DataManagerScript.Instance.comData.FindIndex(c => c.soulData.soulSeq == 2);
        var hero = EnterFloor();
        var companion = TestGame.Find("Companion(Clone)").GetComponent<CompanionScript>();

        // the hero runs off: the companion calls out and follows
        Stick(new Vector2(200, 300), new Vector2(300, 300), 0.6f);
        Assert.Contains("先に進みましょう", ScreenTexts());
        float far = Vector3.Distance(companion.transform.position, hero.transform.position);
        Engine.Run(1f);
        Assert.True(Vector3.Distance(companion.transform.position, hero.transform.position) < far, "the companion did not follow");

        // an enemy in reach: it calls it out and hurts it (the hero does not attack)
        Character enemy = null;
        Assert.True(TestGame.RunUntil(() => (enemy = NearestEnemy(companion.gameObject)) != null
            && Vector3.Distance(enemy.transform.position, companion.transform.position) < 10f, 20), "no enemy came");
        int hp = enemy.chrParam.hp;
        bool called = false;
        Assert.True(TestGame.RunUntil(() =>
        {
            called |= ScreenTexts().Contains("敵を発見！攻撃します！");
            return enemy == null || enemy.chrParam.hp < hp;
        }, 15), "the companion did not hit");
        Assert.True(called, "the companion did not call the enemy out");
    }

    // ---- the floors ----
    [Fact]
    public void FloorEnemiesAppearADropIsPickedUpAndTheGateLeadsDown()
    {
        NewGame();
        var hero = EnterFloor();
        Assert.Contains("1層 攻略率 0％", ScreenTexts());

        // the barrel before the hero breaks under a tap: its recovery drop rises, flies to the hero and is taken
        TestGame.Tap(900, 300);
        Assert.True(TestGame.RunUntil(() => GameObject.Find("barrelD(Clone)") == null, 2), "the barrel did not break");
        Assert.True(TestGame.RunUntil(() => GameObject.Find("DropItem(Clone)") == null && TestGame.Find("GetUI(Clone)") != null, 5), "no drop taken");
        Assert.True(int.Parse(TestGame.Find("GetUI(Clone)").GetComponent<Text>().text) > 0);

        // enemies appear around and show once in view
        Assert.True(TestGame.RunUntil(() => GameObject.FindGameObjectsWithTag("Enemy").Length > 0, 5), "no enemy appeared");

        // the gate ahead: the hero is taken up and the next floor of the dungeon is loaded
        Stick(new Vector2(200, 300), new Vector2(200, 400), 1.5f);
        Assert.NotNull(GameObject.Find("PurpleBeamUp(Clone)"));
        Assert.True(TestGame.RunUntil(() => hero == null && TestGame.Find("Player") != null, 5), "no next floor");
        Assert.True(TestGame.SceneIs("BattleScene"));
        Assert.Equal(1, DataManagerScript.Instance.getData.floor);
        Assert.Equal(1, SaveManagerScript.Load<GetData>("GetData").saveKbn);
    }

    // A run stopped after a gate resumes at the next start where the gate saved it: the floor (or after the boss gate,
    // the boss floor) of the same layer, with the hero's HP and the layer's clear rate.
    [Fact]
    public void AStoppedRunResumesWhereTheGateSavedIt()
    {
        var dir = NewGame();
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        foreach (var (gate, scene) in new[] { ("NextFloorGate", "BattleScene"), ("BossGate", "BossScene") })
        {
            var hero = EnterFloor();
            hero.chrParam.hp = 77;
            DataManagerScript.Instance.dungeonData.layer[0] = 42;
            hero.transform.position = GameObject.Find(gate).transform.position;
            Assert.True(TestGame.RunUntil(() => hero == null, 5), "the gate " + gate + " did not lead on");
            PlayerPrefs.Save();

            TestGame.Start(dir);
            TestGame.Tap(600, 300);
            Assert.True(TestGame.RunUntil(() => TestGame.SceneIs(scene) && TestGame.Find("Player") != null, 60), "not resumed on " + scene);
            Assert.Equal(1, DataManagerScript.Instance.userData.escapeLayer);
            Assert.Equal(77, CommonManagerScript.Instance.hp);
            Assert.Equal(42, DataManagerScript.Instance.dungeonData.layer[0]);
        }
    }

    [Fact]
    public void DeathShowsYouDiedThenTheResult()
    {
        NewGame();
        var hero = EnterFloor();
        hero.Damage(hero.chrParam.SetForceDamage(hero.chrParam.hp), Vector3.zero, Vector3.zero);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("YouDied(Clone)") != null, 3), "no YouDied");
        Assert.True(TestGame.Find("YouDied(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("YouDied"));
        Assert.NotNull(TestGame.Find("EndCamera"));
        Assert.Contains("YOU DIED", ScreenTexts());
        Assert.Equal(-1, CommonManagerScript.Instance.hp);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("ResultScene"), 8), "no result");
    }

    // ---- the tutorial ----
    [Fact]
    public void TutorialGateLeadsToEvent76()
    {
        // a new game's first event (1) ends into the tutorial floor
        NewGame();
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("TutorialScene") || TestGame.Find("SkipButton") != null, 10));
        if (TestGame.Find("SkipButton") != null) TestGame.Click("SkipButton");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("TutorialScene") && TestGame.Find("Player") != null, 10), "no tutorial");
        Engine.Run(0.2f);

        // the Eliminator comes up and fires: a burst takes a fifth of the hero's max HP once; it keeps on the floor
        var hero = TestGame.Find("Player").GetComponent<Player>();
        var elim = TestGame.Find("Eliminator").transform;
        int hp = hero.chrParam.hp;
        float lowest = 0f;
        bool Low() { lowest = Mathf.Min(lowest, elim.position.y); return false; }
        Assert.True(TestGame.RunUntil(() => Low() || hero.chrParam.hp < hp, 20), "the Eliminator's shots did not hurt");
        TestGame.RunUntil(Low, 2.5f);
        Assert.Equal(hp - (int)(hero.chrParam.maxHp * 0.2f), hero.chrParam.hp);
        Assert.True(lowest >= 0f, "the Eliminator sank to " + lowest);

        // leaving the start shows the signs; the gate at the far end closes the tutorial
        Stick(new Vector2(200, 300), new Vector2(200, 400), 0.8f);
        Assert.NotNull(TestGame.Find("TutorialMove"));
        Stick(new Vector2(200, 300), new Vector2(200, 400), 2.5f);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 5), "the gate did not lead on");
        Assert.Equal(76, CommonManagerScript.Instance.eventNo);
        Assert.Equal(3, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
    }

    // ---- rules ----
    // ChrParameter.SetDamage's branches as the hero's damage text shows them.
    [Fact]
    public void DamageGuardMissParryCriticalAndInvincible()
    {
        NewGame();
        var hero = EnterFloor();
        var p = hero.chrParam;
        var enemy = new ChrParameter { atk = 100, acc = 100 };
        string Hit() { hero.Damage(p.SetDamage(enemy), Vector3.zero, Vector3.zero); return TestGame.Find("MainPanel").GetComponentsInChildren<Text>().Last(t => t.name == "DmgText(Clone)").text; }
        int hp = p.hp;

        p.guardRate = 100;
        Assert.Equal("ガード", Hit());
        p.guardRate = 0;
        enemy.acc = 0;
        Assert.Equal("回避", Hit());
        enemy.acc = 100;
        p.parryTime = 1;
        Assert.Equal("リフレクト", Hit());
        Assert.Equal(0, p.parryTime);
        p.backFlg = true;
        Assert.Equal("無敵", Hit());
        p.backFlg = false;
        Assert.Equal(hp, p.hp);

        enemy.critRate = 100;
        var text = Hit();
        Assert.True(int.Parse(text) > 0 && p.hp == hp - int.Parse(text));
        Assert.Equal(30, TestGame.Find("MainPanel").GetComponentsInChildren<Text>().Last(t => t.name == "DmgText(Clone)").fontSize);
    }

    // Poison takes 2% of the max HP every 60 frames; a stance counts down (60 frames a step) and its effect goes; a frozen
    // slime slows down for the freeze's time.
    [Fact]
    public void StatusAilmentsPoisonStanceAndFreeze()
    {
        NewGame();
        var hero = EnterFloor();
        int hp = hero.chrParam.hp;
        hero.poisonCount = 1;
        Stick(new Vector2(900, 200), new Vector2(900, 400), 0.2f);
        Assert.NotNull(hero.stanceEffect);
        Assert.True(TestGame.RunUntil(() => hero.poisonCount == 0, 2.5f));
        Assert.Equal(hp - hero.chrParam.maxHp * 2 / 100, hero.chrParam.hp);
        Assert.Contains((hero.chrParam.maxHp * 2 / 100).ToString(), ScreenTexts());
        hero.chrParam.guardStance = 1;
        Assert.True(TestGame.RunUntil(() => hero.chrParam.guardStance == 0 && hero.stanceEffect == null, 2.5f));

        var slime = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/Slime")) as GameObject).GetComponent<SlimeScript>();
        Engine.Run(0.1f);
        slime.SetStatusAilment(Character.StatusAilment.Freeze, 1f);
        Engine.Run(0.1f);
        Assert.Equal(0.1f, slime.speed);
        Assert.True(TestGame.RunUntil(() => slime.speed == 6f, 2));
    }

    // EndManager: the escape gate ends the run, the boss gate leads to the boss floor, or at layers 5, 10, ... 40 first
    // to the story event before the boss (until it was seen).
    [Fact]
    public void FloorEndRouting()
    {
        NewGame();
        var user = DataManagerScript.Instance.userData;
        var rec = DataManagerScript.Instance.recData;

        int saveKbn = 0;
        string Through(string gate)
        {
            var hero = EnterFloor();
            hero.transform.position = GameObject.Find(gate).transform.position;
            Engine.Run(0.2f);
            saveKbn = DataManagerScript.Instance.getData.saveKbn;
            Assert.True(TestGame.RunUntil(() => hero == null, 5), "the gate " + gate + " did not lead on");
            Engine.Run(0.1f);
            return Engine.ActiveScene;
        }

        Assert.Equal("BossScene", Through("BossGate"));
        Assert.True(CommonManagerScript.Instance.bossFlg);
        Assert.Equal(2, saveKbn);

        user.escapeLayer = 5; user.eventLayer = 5; rec.preBossEventKbn = 0;
        Assert.Equal("EventScene", Through("BossGate"));
        Assert.Equal(32, CommonManagerScript.Instance.eventNo);
        rec.preBossEventKbn = 1;
        Assert.Equal("BossScene", Through("BossGate"));
        user.escapeLayer = 40; user.eventLayer = 40; rec.preBossEventKbn = 7;
        Assert.Equal("EventScene", Through("BossGate"));
        Assert.Equal(56, CommonManagerScript.Instance.eventNo);
        Assert.Equal(13, CommonManagerScript.Instance.eventMapNo);

        user.escapeLayer = 1;
        CommonManagerScript.Instance.bossFlg = false;
        Assert.Equal("ResultScene", Through("EscapeGate"));
        Assert.True(CommonManagerScript.Instance.escapeFlg);
        Assert.Equal(3, saveKbn);
    }
}
