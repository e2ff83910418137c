// The town ("MainScene") and its menus: town, equipment, companion, inn, quest; then the rules the
// menus rest on. Each test enters the town the way a returning player does: a first start registers the account
// (new game → loading), then a second start from the same data folder, with PrepareData saying the story start is
// done, logs in and loads the town.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test registers a new account, so tests share no server or save state.
/// </summary>
public class TownTests
{
    // ---- getting into town ----
    static string EnterTown(Action<GameServerStub.Account> editAccount = null)
    {
        var dir = TestGame.Start();
        // A tap on the title opens the start menu.
        TestGame.Tap(640, 360);
        Assert.True(TestGame.RunUntil(() => TestGame.Find("NewGameButton") != null, 5), "no new game button");
        TestGame.Click("NewGameButton");
        // The account is registered once it is saved and LoadScene has been left.
        Assert.True(TestGame.RunUntil(() => SaveManagerScript.Load<AccountData>("AccountData") != null && Engine.ActiveScene != "LoadScene"), "no account registered");
        var account = SaveManagerScript.Load<AccountData>("AccountData");
        // firstPlayKbn 0 makes the second start log in to town instead of the story start.
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        PlayerPrefs.Save();
        // Edits are made on the server before the second start, so the login loads them.
        if (editAccount != null) GameServerHost.Edit(s => editAccount(s.Accounts.Find(a => a.User.ACCOUNT_CD == account.accountCd)));

        TestGame.Start(dir);
        TestGame.Tap(640, 360);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene") && TestGame.Find("Player") != null), "not in town");
        Engine.Run(0.2f);
        return account.accountCd;
    }

    static GameObject Player { get { return GameObject.Find("Player"); } }
    static TownPlayer Hero { get { return Player.GetComponent<TownPlayer>(); } }

    // Stands the hero a little in front of a place, then taps the right half of the screen to talk.
    static void TalkAt(Vector3 place)
    {
        // Three units short of the place on z is within talking range; the tap on the right half
        // opens its menu.
        Player.transform.position = place + new Vector3(0f, 0f, -3f);
        Engine.Run(0.1f);
        TestGame.Tap(900, 200);
        Engine.Run(0.2f);
    }

    static Text MenuText(string child) { return GameObject.FindGameObjectWithTag("Menu").transform.Find(child).GetComponent<Text>(); }

    static void Press(string label)
    {
        var b = HostGame.ButtonLabelled(label);
        Assert.True(b != null, "no button " + label);
        Assert.True(b.Click(), label + " did not click");
        Engine.Run(0.2f);
    }

    static string[] Labels()
    {
        return GameObject.FindGameObjectsWithTag("MenuButton").Select(b => HostGame.LabelOf(b.transform)).ToArray();
    }

    // ---- town ----
    [Fact]
    public void StickWalksTheHeroToTheClosetAndTheEdgeLeadsOut()
    {
        EnterTown();
        // The stick is hidden before any touch.
        Assert.False(TestGame.Find("Controller1") != null);
        var start = Player.transform.position;

        // the left thumb goes down and pushes up: the stick shows and the hero runs north
        Input.AddTouch(new Vector2(200, 200), TouchPhase.Began);
        Engine.Step();
        // Thirty frames held 80 px above the touch-down point push the stick north.
        for (int i = 0; i < 30; i++) { Input.AddTouch(new Vector2(200, 280), TouchPhase.Moved); Engine.Step(); }
        Assert.NotNull(TestGame.Find("Controller2"));
        Assert.True(Player.GetComponent<Animator>().GetBool("Run"));
        Input.AddTouch(new Vector2(200, 280), TouchPhase.Ended);
        Engine.Run(0.2f);
        Assert.Null(TestGame.Find("Controller1"));
        // More than 10 units north shows the hero actually ran.
        Assert.True(Player.transform.position.z - start.z > 10f, "hero did not move: " + Player.transform.position);

        // within reach of the closet the marker shows over it; a tap opens the equipment menu, banner hidden
        Player.transform.position = SceneTable.TownCloset + new Vector3(0f, 0f, -4f);
        Engine.Run(0.1f);
        Assert.NotNull(TestGame.Find("Marker"));
        TestGame.Tap(900, 200);
        Engine.Run(0.2f);
        Assert.True(Hero.menuFlg);
        Assert.NotNull(TestGame.Find("EquipMenu(Clone)"));
        // The banner is either absent or hidden while the menu is open.
        Assert.False(AdMobManagerScript.Instance.bannerView != null && AdMobManagerScript.Instance.bannerView.IsShown);
        TestGame.Click("BackButton");
        Assert.Null(TestGame.Find("EquipMenu(Clone)"));
        Assert.False(Hero.menuFlg);

        // the people talk in bubbles when the hero comes near
        Player.transform.position = SceneTable.TownSister + new Vector3(0f, 0f, -3f);
        Assert.True(TestGame.RunUntil(() => GameObject.FindObjectsOfType<HukidasiScript>().Any(h => h.target != null && h.target.name == "Sister"), 10), "sister said nothing");

        // walking into the town edge fades out to the stage select
        Player.transform.position = SceneTable.TownEdge;
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("StageSelectScene"), 5));
    }

    // ---- equipment ----
    [Fact]
    public void ChangingTheWeaponChangesTheStatusAndIsSaved()
    {
        var accountCd = EnterTown();
        TalkAt(SceneTable.TownCloset);
        var before = MenuText("DetailText").text;
        Assert.Contains("攻撃:", before);

        Press("装備変更");
        Press("武器");
        Press("ロングソード");
        var after = MenuText("DetailText").text;
        Assert.NotEqual(before, after);
        Assert.Equal(CommonManagerScript.Instance.GetEquipDetailText(), after);

        TestGame.Click("BackButton");   // back to the four choices
        TestGame.Click("BackButton");   // saves the equipment (update_equip.php), back to the first page
        Assert.True(TestGame.RunUntil(() => Labels().Contains("ソウルを宿す"), 5));
        var server = GameServerHost.FindAccount(accountCd);
        var longSword = server.Weapons.Find(w => w.WEAPON_SEQ == 2);
        // WEAPON_SEQ 2 is the long sword kind; the hero's soul must now hold that weapon row's
        // SEQ.
        Assert.Equal(longSword.SEQ, server.Souls.Find(s => s.SEQ == server.User.SOUL_SEQ).WEAPON_SEQ);
    }

    // ---- companion ----
    [Fact]
    public void CompanionGetsAWeaponThenJoinsForTheQuest()
    {
        var accountCd = EnterTown();
        // the swordsman (soul 2, comData[1]) stands first in line; near him his bubble shows, a tap opens his menu
        Player.transform.position = SceneTable.TownCompanionPlace(0) + new Vector3(0f, 0f, -2f);
        Assert.True(TestGame.RunUntil(() => GameObject.FindObjectsOfType<HukidasiScript>().Any(h => h.gameObject.activeInHierarchy && h.GetComponent<Text>().text == "剣士です。\nよろしくお願いします"), 3));
        // The tap at (900, 500), on the right half, talks to the nearest companion.
        TestGame.Tap(900, 500);
        Assert.NotNull(TestGame.Find("CompanionMenu(Clone)"));
        Assert.False(Hero.controlFlg);

        Press("装備変更");
        Press("武器");
        Press("ロングソード");
        Assert.Equal(CommonManagerScript.Instance.GetCompanionDetailText(DataManagerScript.Instance.comData[1]), MenuText("DetailText").text);
        TestGame.Click("BackButton");
        TestGame.Click("BackButton");   // update_equip.php, back to the first page
        Assert.True(TestGame.RunUntil(() => Labels().Contains("仲間に誘う"), 5));
        var server = GameServerHost.FindAccount(accountCd);
        // Soul 2 is the swordsman, the one this menu edits.
        Assert.Equal(server.Weapons.Find(w => w.WEAPON_SEQ == 2).SEQ, server.Souls.Find(s => s.SOUL_SEQ == 2).WEAPON_SEQ);

        Press("仲間に誘う");
        Assert.Null(TestGame.Find("CompanionMenu(Clone)"));
        Assert.Contains(GameObject.FindObjectsOfType<HukidasiScript>(), h => h.GetComponent<Text>().text == "いいよ！一緒に行こう！");
        // cmpNum holds the comData index of the companion who joined.
        Assert.Equal(1, CommonManagerScript.Instance.cmpNum);
        Assert.True(Hero.controlFlg);

        // the companion follows the hero
        var cmp = GameObject.Find("TownCompanion1");
        // The hero is moved 12 units away, so a follower must close the gap by more than 1 in 1.5
        // s.
        Player.transform.position = SceneTable.TownCompanionPlace(0) + new Vector3(0f, 0f, -12f);
        var gap = (cmp.transform.position - Player.transform.position).magnitude;
        Engine.Run(1.5f);
        Assert.True((cmp.transform.position - Player.transform.position).magnitude < gap - 1f, "companion stayed");
    }

    // ---- inn ----
    [Fact]
    public void InnRestsTheSoulsExpandsTheChestAndReplaysAnEvent()
    {
        // Rested 20 minutes ago, under the hour a soul needs.
        var tired = DateTime.Now.AddMinutes(-20).ToString("yyyy-MM-dd HH:mm:ss");
        var accountCd = EnterTown(a => a.Souls.Find(s => s.SOUL_SEQ == 2).WAIT_TIME = tired);
        TalkAt(SceneTable.TownInnStore);
        // A new account holds 1000 G and 50 SS.
        Assert.Equal("所持 G:1000\n所持SS:50", MenuText("SubText").text);

        Press("休息");
        Assert.Equal("「10SSで休息しますか？」", MenuText("DetailText").text);
        Press("はい");
        Assert.True(TestGame.RunUntil(() => GameObject.FindGameObjectWithTag("Menu") == null, 5), "inn stayed open");
        Assert.Contains(GameObject.FindObjectsOfType<TextFx.TextFxUGUI>(), t => t.text == "ソウルの魔力供給が完了しました");
        // 50 SS minus the 10 SS for resting gives 40.
        Assert.Equal(40, DataManagerScript.Instance.userData.soul);
        var server = GameServerHost.FindAccount(accountCd);
        Assert.Equal(40, server.User.SOUL);
        // Resting clears the swordsman's wait time on the server.
        Assert.Equal(GameServerStub.Store.NoTime, server.Souls.Find(s => s.SOUL_SEQ == 2).WAIT_TIME);
        Assert.False(Hero.menuFlg);

        // the chest: the first four places cost 0 G
        TalkAt(SceneTable.TownInnStore);
        Press("チェストの拡張");
        Press("0 G / で拡張");
        Press("はい");
        Assert.True(TestGame.RunUntil(() => GameObject.FindGameObjectWithTag("Menu") == null, 5));
        // storageNum changes on both the client and the server.
        Assert.Equal(20, DataManagerScript.Instance.userData.storageNum);
        Assert.Equal(20, GameServerHost.FindAccount(accountCd).User.STORAGE_NUM);

        // an event already seen plays while browsing
        TalkAt(SceneTable.TownInnStore);
        Press("イベント閲覧");
        Press("イベントNo1 / 魔王との戦い");
        Assert.Equal("「イベントNo1\n　魔王との戦い\n　を閲覧しますか？」", MenuText("DetailText").text);
        Press("はい");
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("EventScene"), 3));
        Assert.True(CommonManagerScript.Instance.browsingFlg);
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("MainScene") && TestGame.Find("Player") != null, 10), "no way back to town");
        Assert.False(CommonManagerScript.Instance.browsingFlg);
    }

    // ---- quest ----
    [Fact]
    public void PickingAQuestAndConfirmingFadesIntoBattle()
    {
        EnterTown();
        TalkAt(SceneTable.TownQuester);
        Assert.NotNull(TestGame.Find("ZoomCamera(Clone)"));
        Press("攻略");
        // Ten floor quests are offered.
        Assert.Equal(10, Labels().Count(l => l.EndsWith("層攻略")));
        Press("第1層攻略");
        Assert.Equal("「<第一層の攻略>\n　に出撃するのね？」", MenuText("DetailText").text);
        Press("はい");
        // After yes, every button is disabled so the quest cannot be picked twice.
        Assert.All(GameObject.FindGameObjectsWithTag("MenuButton"), b => Assert.False(b.GetComponent<Button>().interactable));
        Assert.True(TestGame.RunUntil(() => TestGame.SceneIs("BattleScene"), 3));
        Assert.Equal(1f, Fade.Instance.GetComponent<FadeImage>().Range);   // covered by the fade, then the floor's Init uncovers it
        Assert.True(TestGame.RunUntil(() => Fade.Instance.GetComponent<FadeImage>().Range == 0f, 2));
    }

    // ---- rules ----
    [Fact]
    public void CompanionWithoutWeaponOrRestedUnderAnHourWillNotCome()
    {
        var tired = DateTime.Now.AddMinutes(-20).ToString("yyyy-MM-dd HH:mm:ss");
        EnterTown(a =>
        {
            a.Souls.Find(s => s.SOUL_SEQ == 2).WAIT_TIME = tired;
            // The swordsman holds a weapon here, so only the rest rule can refuse him.
            a.Souls.Find(s => s.SOUL_SEQ == 2).WEAPON_SEQ = a.Weapons.Find(w => w.WEAPON_SEQ == 2).SEQ;
        });
        Player.transform.position = SceneTable.TownCompanionPlace(0) + new Vector3(0f, 0f, -2f);
        Engine.Run(0.2f);
        TestGame.Tap(900, 500);
        Press("仲間に誘う");
        // Rested 20 minutes of the hour: 40 minutes left.
        Assert.Contains(GameObject.FindObjectsOfType<HukidasiScript>(), h => h.GetComponent<Text>().text == "魔力が完全に供給されるまで\n後40分待ってください！");
        Assert.Equal(-1, CommonManagerScript.Instance.cmpNum);
        Assert.Null(TestGame.Find("CompanionMenu(Clone)"));

        // without a weapon: asks for one first
        DataManagerScript.Instance.comData[1].soulData.weaponSeq = 0;
        Input.AddTouch(new Vector2(100, 100), TouchPhase.Began); Engine.Step();   // a left touch lets the right one count again
        Input.AddTouch(new Vector2(100, 100), TouchPhase.Ended); Engine.Run(2.5f);
        Player.transform.position = SceneTable.TownCompanionPlace(0) + new Vector3(0f, 0f, -2f);
        TestGame.Tap(900, 500);
        Press("仲間に誘う");
        Assert.Contains(GameObject.FindObjectsOfType<HukidasiScript>(), h => h.GetComponent<Text>().text == "マスター、まず武器を装備させてください！");
        Assert.Equal(-1, CommonManagerScript.Instance.cmpNum);
    }

    [Fact]
    public void EquipMenuStatusFollowsTheSoulAndOffersOnlyFreeEquipment()
    {
        EnterTown();
        TalkAt(SceneTable.TownCloset);
        Press("ソウルを宿す");
        Assert.False(HostGame.ButtonLabelled("勇者").interactable);   // the soul worn now
        Press("剣士");
        Assert.StartsWith("剣士", MenuText("DetailText").text);
        Assert.Equal(CommonManagerScript.Instance.GetEquipDetailText(), MenuText("DetailText").text);

        TestGame.Click("BackButton");   // step2: saves and comes back
        Assert.True(TestGame.RunUntil(() => Labels().Contains("装備変更"), 5));
        Press("装備変更");
        Press("装身具1");                 // the only ring is worn by the other soul: nothing to offer
        Assert.Empty(Labels());
        TestGame.Click("BackButton");
        Press("武器");                    // the swordsman's choice: the long sword nobody holds
        Assert.Equal(new[] { "ロングソード" }, Labels());
    }

    [Fact]
    public void TreasureBoxListsWhatTheHeroOwns()
    {
        EnterTown();
        TalkAt(SceneTable.TownTreasureBox);
        Assert.NotNull(TestGame.Find("StorageMenu(Clone)"));
        Assert.Equal(CommonManagerScript.Instance.GetEquipDetailText(), MenuText("DetailText").text);
        Press("武器");
        Assert.Equal(new[] { "ショートソード", "ロングソード" }, Labels().OrderBy(l => l).ToArray());
    }

    [Fact]
    public void QuestMenuBackStepsOutOfADetailThenCloses()
    {
        EnterTown();
        TalkAt(SceneTable.TownQuester);
        Press("サブ");
        Assert.Equal(4, Labels().Length);
        Press(Labels()[0]);
        Press("いいえ");                  // no: the four kinds again
        // Labels are ordered by the fixed list so only their set is compared, not the display
        // order.
        Assert.Equal(new[] { "攻略", "サブ", "特殊", "マルチ" }, Labels().OrderBy(l => Array.IndexOf(new[] { "攻略", "サブ", "特殊", "マルチ" }, l)).ToArray());
        Press("特殊");
        TestGame.Click("BackButton");    // from the detail back to the kinds
        Assert.Contains("「今は特に急ぎの依頼は来て", MenuText("DetailText").text);
        Assert.Equal(4, Labels().Length);
        TestGame.Click("BackButton");    // then out of the menu
        Assert.Null(GameObject.FindGameObjectWithTag("Menu"));
        Assert.Null(TestGame.Find("ZoomCamera(Clone)"));
        Assert.False(Hero.menuFlg);
    }

    [Fact]
    public void RobotsTvHidesTheTownUntilNo()
    {
        EnterTown();
        Player.transform.position = SceneTable.TownRobot + new Vector3(0f, 0f, -2f);
        Engine.Run(0.2f);
        TestGame.Click("TvButton(Clone)");
        // The game is paused while the TV shows; No restores timeScale to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(TestGame.Find("MovieBox"));
        Assert.Null(TestGame.Find("Canvas"));
        TestGame.Click("NoButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(TestGame.Find("MovieBox"));
        Assert.NotNull(TestGame.Find("Canvas"));
        // The main camera is back once the TV is closed.
        Assert.NotNull(Camera.main);
    }
}
