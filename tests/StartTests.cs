// The start: title, new game and account link, loading, saving across a restart; then
// LoadObjScript's routing by PrepareData.firstPlayKbn / GetData.saveKbn and the error paths of the start's server calls.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the game the way a player would, with taps, clicks and typed fields. It then
/// checks the active scene, the saved data and the accounts held by GameServerHost.
/// </summary>
public class StartTests
{
    // ---- helpers ----

    static string TextOf(string name) { return TestGame.Find(name).GetComponent<Text>().text; }
    /// <summary>
    /// Sets the InputField text directly instead of typing it, so the next CoopButton click reads
    /// the new value at once.
    /// </summary>
    static void Type(string name, string text) { TestGame.Find(name).GetComponent<InputField>().text = text; }
    /// <summary>
    /// Waits with RunUntil's default limit until the game leaves LoadScene. If it stays, the
    /// failure message carries every text on screen, so an error box that stopped loading shows its
    /// words.
    /// </summary>
    static void Loaded() { Assert.True(TestGame.RunUntil(() => !TestGame.SceneIs("LoadScene")), "still loading: " + TestGame.Texts()); }

    // Title → tap → FirstPlayBox → new game → LoadScene; answers the data folder, the scene not yet loaded.
    static string NewGame()
    {
        // Start with no folder begins on empty saves and answers that folder, so a caller can
        // later restart on the same saves with Start(dir).
        var dir = TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 3f), TestGame.Texts());
        TestGame.Click("NewGameButton");
        // Checked straight after the click without running any frames: the switch to LoadScene
        // happens within the click.
        Assert.True(TestGame.SceneIs("LoadScene"));
        return dir;
    }

    // A player whose opening is over (Event0077 saves firstPlayKbn 0).
    static string ReturningPlayer()
    {
        // Loads once so the new game's saves exist, then overwrites firstPlayKbn with 0 so the
        // next start skips the opening and goes to town.
        var dir = NewGame();
        Loaded();
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        // Flushed so that a later Start(dir) reads the edited PrepareData.
        PlayerPrefs.Save();
        return dir;
    }

    // Straight into LoadScene with these saves (no account yet: it registers one).
    static void LoadWith(int firstPlayKbn, GetData getData = null)
    {
        // A fresh folder means no AccountData, so loading registers a new account. The saves are
        // written before LoadScene so its routing reads them.
        TestGame.Start();
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = firstPlayKbn });
        if (getData != null) SaveManagerScript.Save("GetData", getData);
        SceneManager.LoadScene("LoadScene");
        // One frame lets LoadScene start. Callers then change server settings, recData or saves
        // before they run more frames.
        Engine.Step();
    }

    static string Sha256(string s)
    {
        var sb = new StringBuilder();
        // Formats each of the 32 digest bytes as two lowercase hex digits, giving 64 characters.
        // The server row is planted with this form so the link must match what the player types.
        foreach (var b in SHA256.HashData(Encoding.UTF8.GetBytes(s))) sb.AppendFormat("{0:x2}", b);
        return sb.ToString();
    }

    // ---- the start ----

    [Fact]
    public void TitleTap_NewPlayerGetsFirstPlayBox_ReturningPlayerIsCheckedIntoTown()
    {
        TestGame.Start();
        Assert.Equal("TOUCH TO START", TextOf("TouchToStartText"));
        TestGame.Tap(600, 300);
        // The tap removes the prompt within the same call. The box then appears within 3 seconds
        // because this folder has no PrepareData.
        Assert.Null(TestGame.Find("TouchToStartText"));
        Assert.True(TestGame.RunUntil(() => TestGame.Find("FirstPlayBox(Clone)") != null, 3f));
        Assert.Null(TestGame.Find("LogoText"));
        Assert.Equal("はじめから", TestGame.Find("NewGameButton").transform.Find("Text").GetComponent<Text>().text);
        Assert.NotNull(TestGame.Find("CoopOpenButton"));

        var dir = ReturningPlayer();
        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        // Staying in LoadScene right after the tap shows the version check passed. Otherwise the
        // message lists the on-screen texts.
        Assert.True(TestGame.SceneIs("LoadScene"), "check_version2 did not pass: " + TestGame.Texts());
        Loaded();
        Assert.Equal("MainScene", Engine.ActiveScene);
    }

    [Fact]
    public void NewGameRegistersTheAccount_ThenALinkOnAnotherPhoneBringsItBack()
    {
        NewGame();
        Loaded();
        // The registered account is saved locally, and its code, password and SEQ must all match
        // the server's row.
        var saved = SaveManagerScript.Load<AccountData>("AccountData");
        var account = GameServerHost.FindAccount(saved.accountCd);
        Assert.NotNull(account);
        Assert.Equal(account.User.PASSWORD, saved.password);
        Assert.Equal(account.User.SEQ, DataManagerScript.Instance.userData.seq);

        // the player sets a password in the options (register_account.php stores its SHA-256)
        GameServerHost.Edit(s => { var a = s.Accounts.Find(x => x.User.SEQ == account.User.SEQ); a.User.ACCOUNT_CD = "hero01"; a.User.PASSWORD = Sha256("secret1"); a.User.PLAY_TIME = "01:30"; });

        // A second fresh folder plays the other phone. It has no local saves, but the server still
        // holds the account edited above.
        TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("CoopOpenButton") != null, 3f));
        TestGame.Click("CoopOpenButton");
        Assert.Null(TestGame.Find("FirstPlayBox(Clone)"));
        Type("InputID", "hero01");
        Type("InputPass", "secret1");
        TestGame.Click("CoopButton");
        // A successful link writes AccountData and RecordData.playTime from the server. It also
        // sets firstPlayKbn to 0 before loading, so the route ends in MainScene.
        Assert.True(TestGame.SceneIs("LoadScene"), TestGame.Texts());
        Assert.Equal("hero01", SaveManagerScript.Load<AccountData>("AccountData").accountCd);
        Assert.Equal("01:30", SaveManagerScript.Load<RecordData>("RecordData").playTime);
        Assert.Equal(0, SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData").firstPlayKbn);
        Loaded();
        Assert.Equal("MainScene", Engine.ActiveScene);
        // The same SEQ shows that the link brought back the edited row, not a new account.
        Assert.Equal(account.User.SEQ, DataManagerScript.Instance.userData.seq);
    }

    [Fact]
    public void LoadingFillsTheGaugesLoadsMasterAndUserTables_ThenTheOpeningEvent()
    {
        NewGame();
        var gauge1 = TestGame.Find("LoadingGauge1").GetComponent<RectTransform>();
        var gauge2 = TestGame.Find("LoadingGauge2").GetComponent<RectTransform>();
        // Gauge 2 is waited on until it reaches its full width of 400. By then gauge 1 is already
        // full, so the first gauge finishes before the second.
        Assert.True(TestGame.RunUntil(() => gauge2.sizeDelta.x >= 400f));
        Assert.Equal(400f, gauge1.sizeDelta.x);
        Assert.Equal("100%", TextOf("LoadText1"));
        Assert.Equal("100%", TextOf("LoadText2"));
        Assert.True(TestGame.Find("LoadObjects").transform.childCount > 0);   // every prefab of the listed folders, warmed up

        Assert.True(TestGame.RunUntil(() => !TestGame.SceneIs("LoadScene")));
        var dm = DataManagerScript.Instance;
        Assert.NotEmpty(dm.masterData.soulMaster);       // downloaded and decrypted
        Assert.NotEmpty(dm.masterData.enemyMaster);
        Assert.Equal(1, dm.systemMaster.testVersion);
        Assert.NotEqual(0, dm.today);
        // The dungeon data holds one entry per layer, 50 in all.
        Assert.Equal(50, dm.dungeonData.layer.Count);
        Assert.NotEmpty(dm.soulData);
        Assert.NotEmpty(dm.weaponData);
        Assert.NotEmpty(dm.itemData);
        Assert.True(dm.loadFlg);
        // A new game starts with the opening event: EventScene with eventNo 1.
        Assert.Equal("EventScene", Engine.ActiveScene);
        Assert.Equal(1, CommonManagerScript.Instance.eventNo);
    }

    [Fact]
    public void WhatTheFirstRunSavedIsReadBackBySecondStart()
    {
        var dir = NewGame();
        Loaded();
        int seq = DataManagerScript.Instance.userData.seq;
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("TutorialScene"), 5f));   // event 1 has no script: on to the tutorial
        CommonManagerScript.Instance.optData.bgm = 0.1f;   // the option menu's slider, then its save
        CommonManagerScript.Instance.SaveOption();
        // Sixty-one seconds cross one whole minute, so the clock saves "00:01".
        Engine.Run(61f);                                   // the play-time clock saves each minute
        Assert.Equal("00:01", DataManagerScript.Instance.recData.playTime);
        int accounts = 0;
        GameServerHost.Edit(s => accounts = s.Accounts.Count);

        TestGame.Start(dir);
        TestGame.Tap(600, 300);
        Assert.True(TestGame.SceneIs("LoadScene"));
        Loaded();
        // The restart reads the saved firstPlayKbn, which the comment gives as 2, and so goes to
        // the tutorial.
        Assert.Equal("TutorialScene", Engine.ActiveScene);   // PrepareData: firstPlayKbn 2
        Assert.Equal(seq, DataManagerScript.Instance.userData.seq);
        Assert.Equal("00:01", DataManagerScript.Instance.recData.playTime);
        Assert.Equal(0.1f, CommonManagerScript.Instance.optData.bgm);
        LoadObjScript.Instance.audiomixer.GetFloat("BGMVolume", out float db);
        // The expected -20 dB equals 20·log10(0.1), matching the music test, where 0.25 gives
        // -12.04.
        Assert.Equal(-20f, db, 1);
        // The account count is unchanged, so the second start logged in and did not register
        // again.
        GameServerHost.Edit(s => Assert.Equal(accounts, s.Accounts.Count));   // logged in, not registered again
    }

    // ---- LoadObjScript's routing ----

    [Theory]
    [InlineData(1, "EventScene", 1, 1)]
    [InlineData(2, "TutorialScene", 0, 0)]
    [InlineData(3, "EventScene", 76, 2)]
    [InlineData(4, "EventScene", 2, 1)]
    [InlineData(5, "EventScene", 3, 2)]
    [InlineData(6, "EventScene", 4, 3)]
    [InlineData(9, "EventScene", 80, 3)]
    [InlineData(0, "MainScene", 0, 0)]
    public void LoadingRoutesByFirstPlayKbn(int kbn, string scene, int eventNo, int mapNo)
    {
        // Each row maps a firstPlayKbn to a scene, an eventNo and an eventMapNo. For example, 3
        // gives EventScene with event 76 on map 2. Only 2 also sets hp to 500.
        LoadWith(kbn);
        Loaded();
        Assert.Equal(scene, Engine.ActiveScene);
        Assert.Equal(eventNo, CommonManagerScript.Instance.eventNo);
        Assert.Equal(mapNo, CommonManagerScript.Instance.eventMapNo);
        if (kbn == 2) Assert.Equal(500, CommonManagerScript.Instance.hp);
    }

    [Theory]
    [InlineData(0, 1, 0, "MainScene", 0)]
    [InlineData(1, 3, 0, "BattleScene", 0)]
    [InlineData(2, 5, 0, "EventScene", 32)]   // the pre-boss event first
    [InlineData(2, 5, 1, "BossScene", 0)]     // already seen
    [InlineData(2, 7, 0, "BossScene", 0)]
    [InlineData(3, 3, 0, "ResultScene", 0)]   // escaped
    [InlineData(4, 5, 0, "ResultScene", 0)]
    public void LoadingResumesBySaveKbn(int saveKbn, int layer, int preBossEventKbn, string scene, int eventNo)
    {
        // hp 123 and clearRate 30 are odd values, so the checks below can only pass if the resume
        // copied them.
        LoadWith(0, new GetData { saveKbn = saveKbn, layer = layer, hp = 123, sp = 45, clearRate = 30 });
        // Set after LoadWith's single frame but before Loaded, so the routing for saveKbn 2 still
        // reads it. Layer 5 with 0 plays event 32 first, and with 1 goes straight to BossScene.
        DataManagerScript.Instance.recData.preBossEventKbn = preBossEventKbn;
        Loaded();
        var cm = CommonManagerScript.Instance;
        Assert.Equal(scene, Engine.ActiveScene);
        Assert.Equal(eventNo, cm.eventNo);
        if (saveKbn == 0) return;
        // saveKbn 2 and 4 set bossFlg, and 3 and 4 set escapeFlg. Escapes return early, so hp and
        // clearRate are checked only for 1 and 2.
        Assert.Equal(saveKbn == 2 || saveKbn == 4, cm.bossFlg);
        Assert.Equal(saveKbn >= 3, cm.escapeFlg);
        if (saveKbn >= 3) return;
        Assert.Equal(layer, DataManagerScript.Instance.userData.escapeLayer);
        Assert.Equal(123, cm.hp);
        // clearRate goes into the entry for the saved layer at index layer - 1. For example, layer
        // 3 fills index 2.
        Assert.Equal(30, DataManagerScript.Instance.dungeonData.layer[layer - 1]);
    }

    // ---- the system check and the server's errors ----

    [Theory]
    [InlineData("test", "TestStopBox(Clone)", "Test Version Stop!!")]
    [InlineData("version", "VersionBox(Clone)", "Updatable!!")]
    [InlineData("mainte", "MainteBox(Clone)", "Under Maintenance!!")]
    public void SystemCheckShowsItsBoxAndStops(string ask, string box, string text)
    {
        LoadWith(1);
        // Each row changes one server setting after LoadWith's frame: testVersion 3,
        // AndroidVersion 2 or MaintenanceFlg 1. The check then shows that setting's box.
        if (ask == "test") GameServerHost.System.TestVersion = 3;
        if (ask == "version") GameServerHost.System.AndroidVersion = 2;
        if (ask == "mainte") GameServerHost.System.MaintenanceFlg = 1;
        Assert.True(TestGame.RunUntil(() => TestGame.Find(box) != null), TestGame.Texts());
        Assert.Equal(text, TextOf("LoadingText"));
        Engine.Run(1f);
        Assert.Equal("LoadScene", Engine.ActiveScene);
        // A second later the scene is still LoadScene and no AccountData exists, so loading
        // stopped before registering.
        Assert.Null(SaveManagerScript.Load<AccountData>("AccountData"));   // never got to register
        TestGame.Click("OkButton");
        // Only the box's OK button asks the engine to quit.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TitleCheckWithTheServerDownShowsTheErrorBox()
    {
        var dir = ReturningPlayer();
        TestGame.Start(dir);
        // Port 9 on the local machine has no listener, so the connection fails.
        Engine.ServerUrl = "http://127.0.0.1:9";   // nothing listens there
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("ErrorBox(Clone)") != null, 3f));
        Assert.StartsWith("通信エラー", TextOf("ErrorText"));
        // The connection error is shown on the title, which stays the active scene.
        Assert.Equal("TitleScene", Engine.ActiveScene);
    }

    [Fact]
    public void LoadingShowsTheServersRefusal()
    {
        LoadWith(1);
        GameServerHost.System.RegisterStop = true;   // get_t_user2 refuses new accounts
        // The server's refusal code appears as the loading text, and loading does not move on.
        Assert.True(TestGame.RunUntil(() => TextOf("LoadingText") == "ERR_REGISTER_STOP"));
        Engine.Run(1f);
        Assert.Equal("LoadScene", Engine.ActiveScene);

        LoadWith(0);
        // Written after LoadWith's frame, so the login uses an account code the server does not
        // hold and gets ERR_LOGIN.
        SaveManagerScript.Save("AccountData", new AccountData { accountCd = "nobody01", password = "wrong", version = 1 });
        Assert.True(TestGame.RunUntil(() => TextOf("LoadingText") == "ERR_LOGIN"));
        Engine.Run(1f);
        Assert.Equal("LoadScene", Engine.ActiveScene);
    }

    [Fact]
    public void CoopBoxShowsEachError()
    {
        TestGame.Start();
        TestGame.Tap(600, 300);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("CoopOpenButton") != null, 3f));
        TestGame.Click("CoopOpenButton");
        TestGame.Click("CoopButton");
        // The checks run in order: ID length first, then PASS length, at least 5 characters each,
        // and only then the server lookup. An 8-character ID passes the first check.
        Assert.Equal("IDは5文字以上入力してください。", TextOf("ErrText"));
        Type("InputID", "nobody01");
        TestGame.Click("CoopButton");
        Assert.Equal("PASSは5文字以上入力してください。", TextOf("ErrText"));
        Type("InputPass", "secret1");
        TestGame.Click("CoopButton");
        Assert.Equal("存在しないアカウントです。", TextOf("ErrText"));
        // After a server-side refusal the button is usable again for another try.
        Assert.True(TestGame.Find("CoopButton").GetComponent<Button>().interactable);

        // BackButton removes CoopBox, and CoopOpenButton opens a new one.
        TestGame.Click("BackButton");   // back to FirstPlayBox and in again
        Assert.Null(TestGame.Find("CoopBox(Clone)"));
        TestGame.Click("CoopOpenButton");
        Type("InputID", "nobody01");
        Type("InputPass", "secret1");
        Engine.ServerUrl = "http://127.0.0.1:9";
        TestGame.Click("CoopButton");
        // With the server unreachable, the shared ErrorBox shows and the game stays on the title.
        Assert.NotNull(TestGame.Find("ErrorBox(Clone)"));
        Assert.Equal("TitleScene", Engine.ActiveScene);
    }
}
