// The town's shop, mail, option and purchase menus, run from the start: a returning
// player loads into "MainScene", walks up to a shop (placed beside it) and taps; the menus talk to the server stand-in.
using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class ShopTests
{
    // ---- getting there ----

    // A first start registers a new account (new game → loading); with the opening marked as played
    // (PrepareData.firstPlayKbn 0) the next start is a returning player's: title → check → loading → town.
    // `before` changes the account's rows on the server before that second start.
    static string ToTown(Action<ServerState, Account> before = null)
    {
        // The Purchaser statics and store payments go first, before Start builds the new game, so
        // the new start cannot pick up an earlier start's store controller.
        FreshProcess();
        // Start's returned data folder is handed on to Return and to callers, so a later restart
        // can reuse the same saved account.
        var dir = Start();
        Tap(600, 300);
        Assert.True(RunUntil(() => Find("NewGameButton") != null, 5), "no FirstPlayBox");
        Click("NewGameButton");
        // Registration counts as done only once AccountData is saved and the loading scene is
        // gone; the code read on the next line depends on that saved row.
        Assert.True(RunUntil(() => SaveManagerScript.Load<AccountData>("AccountData") != null && !SceneIs("LoadScene")), "not registered");
        string cd = SaveManagerScript.Load<AccountData>("AccountData").accountCd;
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 0 });
        PlayerPrefs.Save();
        // If no account matches the code, `before` receives null; the callback runs inside Edit,
        // so its changes are in place before the second start reads the account.
        if (before != null) GameServerHost.Edit(s => before(s, s.Accounts.Find(a => a.User.ACCOUNT_CD == cd)));
        return Return(dir);
    }

    // Starts the game again on the same data folder and plays into the town.
    static string Return(string dir)
    {
        FreshProcess();
        Start(dir);
        Tap(600, 300);
        // Texts() is added to the failure message so that a stalled start shows which screen it
        // stopped on.
        Assert.True(RunUntil(() => SceneIs("MainScene") && Find("Player") != null, 30), "not in town: " + Texts());
        Engine.Run(0.5f);
        return dir;
    }

    // Stands beside a shop and taps it (right lower half of the screen).
    static void OpenShop(Vector3 shop)
    {
        // The player is set 5 units toward -z from the shop position, then given 0.2 s so the shop
        // can notice him before the tap.
        Find("Player").transform.position = shop + new Vector3(0f, 0f, -5f);
        Engine.Run(0.2f);
        Tap(700, 200);
        // The tap only counts once an object tagged Menu exists; the extra 0.2 s afterwards lets
        // the menu's buttons and texts fill in before a test reads them.
        Assert.True(RunUntil(() => GameObject.FindGameObjectWithTag("Menu") != null, 3), "no menu");
        Engine.Run(0.2f);
    }

    static void ClickLabel(string label)
    {
        // Buttons are found by their visible label, so these tests depend on the exact label
        // strings in the menus.
        var b = HostGame.ButtonLabelled(label);
        Assert.True(b != null, "no button " + label + "\n" + Texts());
        // Click returns false for a button that is not interactable, so a disabled button fails
        // the test here instead of being silently skipped.
        Assert.True(b.Click(), label + " is off");
        Engine.Run(0.2f);
    }

    static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }

    static T Server<T>(Func<Account, T> read)
    {
        // The account is matched by the seq the client holds now, so this only works after the
        // town has loaded userData.
        int seq = DataManagerScript.Instance.userData.seq;
        T r = default(T);
        // The lambda copies its result into r from inside Edit; Server returns whatever read
        // produced for the matched account.
        GameServerHost.Edit(s => r = read(s.Accounts.Find(a => a.User.SEQ == seq)));
        return r;
    }

    static bool Shows(string name) { return Find(name) != null; }

    // A result text (buyResultText, failText, ...) with this text is on screen.
    static bool ShowsText(string text)
    {
        // The match is on the whole text, not a substring, and Unity's FindObjectsOfType skips
        // inactive objects, so a hidden result text does not count.
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text);
    }

    // ---- one run per menu ----

    [Fact]
    public void BlacksmithSellsAWeaponToThePlayer()
    {
        ToTown();
        OpenShop(SceneTable.TownBlacksmith);
        // A newly registered account starts with 1000 G and 50 SS; later assertions work from
        // those numbers.
        Assert.Equal("所持 G:1000\n所持SS:50", TextOf("SubText"));

        ClickLabel("装備の購入");
        // The buy list opens with its first entry already chosen, priced at 100 G, until the
        // longsword (300 G) is picked.
        Assert.Equal("購入価格 100G", TextOf("MoneyText"));
        ClickLabel("ロングソード");
        Assert.Equal("購入価格 300G", TextOf("MoneyText"));
        Click("DecideButton");
        Assert.Equal("「ロングソードを\n　300Gで購入しますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("buyResultText(Clone)"), 5));

        Assert.Equal("ロングソードを\n購入しました！", TextOf("buyResultText(Clone)"));
        // Gold goes from 1000 to 700 for the 300 G sword, and the account's weapon count goes from
        // 2 to 3.
        Assert.Equal(700, Server(a => a.User.GOLD));
        Assert.Equal(3, Server(a => a.Weapons.Count));
        // A finished purchase closes the whole menu, which is why the shop is opened again to read
        // the new balance.
        Assert.Null(GameObject.FindGameObjectWithTag("Menu"));
        OpenShop(SceneTable.TownBlacksmith);
        Assert.Equal("所持 G:700\n所持SS:50", TextOf("SubText"));

        // the connection drops during a buy: the error box, and nothing is bought
        ClickLabel("装備の購入");
        Click("DecideButton");
        // ServerUrl is switched only after the sword is chosen and confirmed, so the menu opens
        // normally and only the purchase request fails.
        Engine.ServerUrl = "http://127.0.0.1:9";   // nothing listens there
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("ErrorBox(Clone)"), 5));
        Assert.StartsWith("通信エラー", TextOf("ErrorText"));
        // The client's own gold and weapon list keep the values from the first purchase (700 and
        // 3), since the failed request changed neither.
        Assert.Equal(700, DataManagerScript.Instance.userData.gold);
        Assert.Equal(3, DataManagerScript.Instance.weaponData.Count);
    }

    [Fact]
    public void AccessoryShopCreatesFromABlueprint()
    {
        ToTown();
        OpenShop(SceneTable.TownToolStore);
        ClickLabel("設計図から作成");
        // The blueprint list opens with a 500 G item already chosen, and that is the item created
        // here.
        Assert.Equal("作成価格 500G", TextOf("MoneyText"));
        Assert.NotNull(HostGame.ButtonLabelled("賢者の護符"));
        Click("DecideButton");
        Assert.Equal("「賢者の護符を\n　作成しますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("buyResultText(Clone)"), 5));

        Assert.Equal("賢者の護符を作成しました！", TextOf("buyResultText(Clone)"));
        // Gold goes from 1000 to 500; accessory 4 is added, no type 5 item has a count left, and
        // one of material item (1, 2) remains.
        Assert.Equal(500, Server(a => a.User.GOLD));
        Assert.Contains(Server(a => a.Accs.Select(x => x.ACC_SEQ).ToList()), s => s == 4);
        Assert.DoesNotContain(Server(a => a.Items.Where(i => i.ITEM_NUM > 0).Select(i => i.ITEM_TYPE).ToList()), t => t == 5);
        Assert.Equal(1, Server(a => a.Items.Single(i => i.ITEM_TYPE == 1 && i.ITEM_SEQ == 2).ITEM_NUM));
        // The client's gold matches the server after the creation, without a restart.
        Assert.Equal(500, DataManagerScript.Instance.userData.gold);
    }

    [Fact]
    public void ChurchTakesDonationsAndGivesRemainsAndTheSoulStoreRaisesALevel()
    {
        // Before the second start, the account gets a row of remains on layer 3 holding two of
        // item type 1, seq 3.
        ToTown((s, a) => a.Remains.Add(new RemainsRow
        {
            SEQ = s.NextSeq(), USER_SEQ = a.User.SEQ, LAYER = 3,
            ITEMS = { new RemainsItem { ITEM_TYPE = 1, ITEM_SEQ = 3, ITEM_NUM = 2, ITEM_NAME = "竜の鱗" } }
        }));
        OpenShop(SceneTable.TownDarkStore);
        ClickLabel("ゴールド寄付");
        ClickLabel("1000G寄付");
        Assert.Equal("「1000 Gを\n　寄付しますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("buyResultText(Clone)"), 5));
        Assert.Equal("1000 Gを\n寄付しました！", TextOf("buyResultText(Clone)"));
        // The whole 1000 G is donated, so gold drops to 0 and DONATE_GOLD rises to 1000.
        Assert.Equal(0, Server(a => a.User.GOLD));
        Assert.Equal(1000, Server(a => a.User.DONATE_GOLD));

        OpenShop(SceneTable.TownDarkStore);
        ClickLabel("遺品受取");
        // The remains list fills in only after a request, so the test waits for its button; its
        // label names the first item and how many kinds there are.
        Assert.True(RunUntil(() => HostGame.ButtonLabelled("竜の鱗など1種類") != null, 5));
        ClickLabel("竜の鱗など1種類");
        Assert.Equal("「遺品を受け取りますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => ShowsText("遺品を受け取りました！"), 5));
        // The account already held one of item (1, 3), so adding the two from the remains gives 3
        // on the server and in the client, and the remains row is deleted.
        Assert.Equal(3, Server(a => a.Items.Single(i => i.ITEM_TYPE == 1 && i.ITEM_SEQ == 3).ITEM_NUM));
        Assert.Equal(3, DataManagerScript.Instance.itemData.Single(i => i.itemType == 1 && i.itemSeq == 3).itemNum);
        Assert.Empty(Server(a => a.Remains));

        OpenShop(SceneTable.TownSoulStore);
        // The soul store's header shows the 0 G left after the donation, next to the 50 SS from
        // the new account.
        Assert.Equal("所持 G:0\n所持SS:50", TextOf("SubText"));
        ClickLabel("ドロップ率増加 / [Lv0]");
        ClickLabel("50 SS / で強化");
        Assert.Equal("「ドロップ率を\n　50SSで強化しますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => ShowsText("ドロップ率を強化しました"), 5));
        // The level-up spends all 50 SS and raises DROP_LV from 0 to 1, and the reopened list
        // shows the new level in its label.
        Assert.Equal(1, Server(a => a.User.DROP_LV));
        Assert.Equal(0, Server(a => a.User.SOUL));
        OpenShop(SceneTable.TownSoulStore);
        Assert.NotNull(HostGame.ButtonLabelled("ドロップ率増加 / [Lv1]"));
    }

    [Fact]
    public void MailIsListedAndReceived()
    {
        // The mail is added on the server before the second start; it carries 30 soul stones.
        ToTown((s, a) => GameServerHost.AddMail(a.User.SEQ, "お詫び", "ソウル石をお送りします。", soul: 30));
        // The counter is not there in the town until the mail box has been opened.
        Assert.False(Find("MailCounter") != null);
        Click("MailButton");
        // The list counts as loaded once a receive button exists and Back is interactable again.
        Assert.True(RunUntil(() => HostGame.ButtonLabelled("受け取る") != null && Find("BackButton").GetComponent<Button>().interactable, 5));
        Assert.Contains("ソウル石をお送りします。", Texts());
        Assert.Contains("ログインボーナス", Texts());
        // Two mails are listed: the one added above and a login bonus.
        Assert.Equal("2", Find("MailCounter").transform.Find("Text").GetComponent<Text>().text);

        // The node is chosen by its mail title; Single fails if that title matches no node or more
        // than one.
        var node = UnityEngine.Object.FindObjectsOfType<MailRcvButtonScript>().Single(m => m.mailData.title == "お詫び");
        Assert.True(node.GetComponent<Button>().Click());
        Assert.True(RunUntil(() => Shows("MailRcvBox(Clone)"), 5));
        Engine.Run(0.1f);
        // 50 SS plus the 30 in the mail gives 80, both in the client and on the server, and the
        // counter falls from 2 to 1.
        Assert.Equal(80, DataManagerScript.Instance.userData.soul);
        Assert.Equal(80, Server(a => a.User.SOUL));
        Assert.Equal("1", Find("MailCounter").transform.Find("Text").GetComponent<Text>().text);

        Click("OkButton");
        Assert.True(RunUntil(() => Shows("MailBox(Clone)") && HostGame.ButtonLabelled("受け取る") != null, 5));
        // After receiving one mail only the login bonus is left, and its receive button is the one
        // clicked next.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MailRcvButtonScript>());
        ClickLabel("受け取る");
        Assert.True(RunUntil(() => Shows("MailRcvBox(Clone)"), 5));
        Assert.Equal("100Gを受け取りました。", Find("MailRcvBox(Clone)").transform.Find("ScrollView/Content/Text").GetComponent<Text>().text);
        // The login bonus adds 100 G to the starting 1000; once the last mail is received the
        // counter disappears.
        Assert.Equal(1100, Server(a => a.User.GOLD));
        Engine.Run(0.2f);
        Assert.Null(Find("MailCounter"));
    }

    [Fact]
    public void OptionsSetAPasswordAndAreReadBack()
    {
        var dir = ToTown();
        Click("OptionButton");
        Assert.Equal("ID   ：　" + DataManagerScript.Instance.userData.accountCd, TextOf("IDText"));
        Find("InputPass").GetComponent<InputField>().text = "abcd";
        Click("RegisterButton");
        // A four-letter password is rejected on the client before any request, since at least five
        // characters are required.
        Assert.Equal("PASSは5文字以上入力してください。", TextOf("ErrText"));

        Find("InputPass").GetComponent<InputField>().text = "secret1";
        Click("RegisterButton");
        Assert.True(RunUntil(() => !Shows("OptionBox(Clone)"), 5));
        // Both the server and the local AccountData keep the lowercase hex SHA-256 of the
        // password, not the password itself.
        string hash = Sha256("secret1");
        Assert.Equal(hash, Server(a => a.User.PASSWORD));
        Assert.Equal(hash, SaveManagerScript.Load<AccountData>("AccountData").password);
        // opened again, the box holds no password: Register alone leaves the one set
        Click("OptionButton");
        Click("RegisterButton");
        // A second Register while the input is empty does not change the stored hash.
        Assert.Equal(hash, Server(a => a.User.PASSWORD));
        Click("OptionButton");

        // the box has no frame-rate or volume controls in src: the test sets the values as they would
        Click("OptionButton");
        // These option values are set directly on optData while the box is open, so that closing
        // it through the bug report button stores them.
        CommonManagerScript.Instance.optData.bgm = 0.2f;
        CommonManagerScript.Instance.optData.fps = 60;
        Click("BugReportButton");
        Assert.False(Shows("OptionBox(Clone)"));
        // The bug report opens a mailto URL whose subject is the URL-escaped game title; only the
        // URL's start is compared.
        Assert.Contains(Engine.OpenedUrls, u => u.StartsWith("mailto:support@mail.example?subject=" + Uri.EscapeDataString("魔王と迷宮の不具合について")));

        // Return restarts on the same data folder, so the saved account with its new password and
        // the saved options are read back.
        Return(dir);    // logs in with the new password
        Assert.Equal(0.2f, CommonManagerScript.Instance.optData.bgm);
        // The stored fps is applied as Application.targetFrameRate on the second start.
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void PurchasesArePaidOnlyWhenTheStorePays()
    {
        // the soul store's buy buttons call Purchaser.BuySS1 / BuySS2 (their On Click entries in the prefab data)
        ToTown();
        OpenShop(SceneTable.TownSoulStore);
        ClickLabel("ソウルストーン×80個");
        // With no payment set, the store fails the purchase, so soul stays at 50 and no purchase
        // row is written.
        Assert.Equal("購入に失敗しました", TextOf("failText(Clone)"));
        Assert.Equal(50, Server(a => a.User.SOUL));
        Assert.Empty(Server(a => a.Purchases));

        // PayNext lines up one payment for the product id "ss2"; the 330-stone purchase that
        // follows uses it.
        StandInStore.PayNext("ss2");
        OpenShop(SceneTable.TownSoulStore);
        ClickLabel("ソウルストーン×330個");
        Assert.True(RunUntil(() => ShowsText("ソウルストーン×330個入手"), 5));
        // 50 plus 330 gives 380 soul stones on the server and in the client.
        Assert.Equal(380, Server(a => a.User.SOUL));
        Assert.Equal(380, DataManagerScript.Instance.userData.soul);

        // nothing offers ad removal or the chest expansion (Purchaser has no Buy method for them): the test calls it
        StandInStore.PayNext("ad_remove");
        StandInStore.PayNext("expand_chest");
        // BuyProductID is called directly by product id, without any menu button.
        Purchaser.Instance.BuyProductID("ad_remove");
        Purchaser.Instance.BuyProductID("expand_chest");
        Assert.True(RunUntil(() => ShowsText("広告除去を適用しました") && ShowsText("倉庫を100拡張しました"), 5));
        // Three purchase rows are expected in the end: ss2, ad_remove and expand_chest; the failed
        // first purchase adds none.
        Assert.Equal(3, Server(a => a.Purchases.Count));
        Assert.Equal(1, Server(a => a.User.AD_REMOVE));
        Assert.Equal(100, Server(a => a.User.EXPAND_CHEST));
        // The chest expansion of 100 reaches the client's userData as well as the server row.
        Assert.Equal(100, DataManagerScript.Instance.userData.expandChest);
    }

    // ---- rules ----

    [Fact]
    public void SellingTakesAtMostTenAtTheirPrice()
    {
        ToTown((s, a) =>
        {
            // Eleven copies of a 50 G sword are added, on top of the two weapons the account
            // starts with, making 13.
            for (int i = 0; i < 11; i++)
                a.Weapons.Add(new WeaponRow { SEQ = s.NextSeq(), USER_SEQ = a.User.SEQ, WEAPON_SEQ = 1, NAME = "ショートソード", ATK = 10, GOLD = 50, SORT_NO = 100 + i, EQUIP_SKILL1 = 1, EQUIP_SKILL2 = 2 });
        });
        OpenShop(SceneTable.TownBlacksmith);
        ClickLabel("装備の売却");
        Click("DecideButton");
        // Decide with nothing selected shows a message and does not open the confirmation.
        Assert.Equal("１つ以上選択してください", TextOf("StopText(Clone)"));

        var rows = GameObject.FindGameObjectsWithTag("MenuButton");
        // Twelve rows carry the MenuButton tag; rows 1 to 11 are clicked and row 0 is left alone.
        Assert.Equal(12, rows.Length);
        for (int i = 1; i < 12; i++) Assert.True(rows[i].GetComponent<Button>().Click());
        Engine.Run(0.2f);
        // Only ten of the eleven clicks are taken: 10 × 50 G gives 500 G, so the eleventh row
        // stays white while the tenth is red.
        Assert.Equal("売却価格 500G", TextOf("MoneyText"));
        Assert.Equal(Color.white, rows[11].GetComponent<Button>().colors.normalColor);
        Assert.Equal(Color.red, rows[10].GetComponent<Button>().colors.normalColor);

        Click("DecideButton");
        Assert.Equal("「選択したアイテムを\n　500Gで売却しますか？」", TextOf("DetailText"));
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("buyResultText(Clone)"), 5));
        Assert.Equal("500Gで売却しました！", TextOf("buyResultText(Clone)"));
        // Selling ten raises gold from 1000 to 1500 and leaves 13 − 10 = 3 weapons.
        Assert.Equal(1500, Server(a => a.User.GOLD));
        Assert.Equal(3, Server(a => a.Weapons.Count));
    }

    [Fact]
    public void YesIsOffWhenGoldSoulStonesOrMaterialsAreShort()
    {
        // Before the second start, gold is set to 350, soul to 5 and material item (1, 2) is
        // deleted, so each menu below comes up short of something.
        ToTown((s, a) => { a.User.GOLD = 350; a.User.SOUL = 5; a.Items.RemoveAll(i => i.ITEM_TYPE == 1 && i.ITEM_SEQ == 2); });
        OpenShop(SceneTable.TownBlacksmith);
        ClickLabel("装備の購入");
        ClickLabel("ツインダガー");
        Click("DecideButton");
        Assert.Equal("「購入するにはゴールドが\n　足らないようですね。」", TextOf("DetailText"));
        Assert.False(HostGame.ButtonLabelled("はい").interactable);
        ClickLabel("いいえ");
        Click("BackButton");

        ClickLabel("設計図から作成");
        Click("DecideButton");
        // The missing material item leaves the blueprint short by exactly one, and the message
        // gives that count.
        Assert.Equal("「素材が不足していますね。」\n　魔石が1個不足", TextOf("DetailText"));
        Assert.False(HostGame.ButtonLabelled("はい").interactable);
        ClickLabel("いいえ");
        Click("BackButton");

        ClickLabel("装備の再鍛錬");
        Assert.Equal("再鍛錬価格 10SS", TextOf("MoneyText"));
        Click("DecideButton");
        Assert.Equal("「再鍛錬するにはソウル石が\n　足らないようですね。」", TextOf("DetailText"));
        Assert.False(HostGame.ButtonLabelled("はい").interactable);
        // Three Backs close the confirmation, the list and the shop menu, and the Menu-tagged
        // object is gone.
        for (int i = 0; i < 3; i++) Click("BackButton");
        Assert.Null(GameObject.FindGameObjectWithTag("Menu"));

        OpenShop(SceneTable.TownDarkStore);
        ClickLabel("ゴールド寄付");
        ClickLabel("1000G寄付");
        Assert.Equal("「寄付するにはゴールドが\n　足らないようですね。」", TextOf("DetailText"));
        Assert.False(HostGame.ButtonLabelled("はい").interactable);
        for (int i = 0; i < 3; i++) Click("BackButton");

        OpenShop(SceneTable.TownSoulStore);
        ClickLabel("探索時間増加 / [Lv0]");
        ClickLabel("50 SS / で強化");
        Assert.Equal("「強化するにはソウル石が\n　足らないようですね。」", TextOf("DetailText"));
        Assert.False(HostGame.ButtonLabelled("はい").interactable);
        // None of the refused confirmations reached the server: gold and soul keep the values set
        // before the start.
        Assert.Equal(350, Server(a => a.User.GOLD));
        Assert.Equal(5, Server(a => a.User.SOUL));
    }

    [Fact]
    public void ErrorRepliesAreShown()
    {
        ToTown();
        // the id is taken by another account: register_account.php answers ERR_DUPLICATE
        var taken = new Account();
        GameServerHost.Edit(s =>
        {
            // The second account gets its own seq but the current account's code, so registering a
            // password for that code is refused as a duplicate.
            taken.User.SEQ = s.NextSeq();
            taken.User.ACCOUNT_CD = DataManagerScript.Instance.userData.accountCd;
            s.Accounts.Add(taken);
        });
        string password = Server(a => a.User.PASSWORD);
        Click("OptionButton");
        Find("InputPass").GetComponent<InputField>().text = "secret1";
        Click("RegisterButton");
        Assert.True(RunUntil(() => TextOf("ErrText") != "", 5));
        // The extra account is removed once the error text appears; Server looks accounts up by
        // seq, so it still finds the current one.
        GameServerHost.Edit(s => s.Accounts.Remove(taken));
        Assert.Equal("既に存在するIDです。", TextOf("ErrText"));
        Assert.True(Find("RegisterButton").GetComponent<Button>().interactable);
        // The refused registration leaves the stored password as it was, and the Register button
        // is enabled again.
        Assert.Equal(password, Server(a => a.User.PASSWORD));
        Click("BackButton");
        Assert.False(Shows("OptionBox(Clone)"));

        // the server refuses a buy the screen allowed (gold spent elsewhere): its reply in the error box, no row
        OpenShop(SceneTable.TownBlacksmith);
        ClickLabel("装備の購入");
        Click("DecideButton");
        // Server gold drops to 10 after the confirmation screen has checked the client's 1000 G,
        // so only the server can refuse the buy.
        GameServerHost.Edit(s => s.Accounts.Find(a => a.User.SEQ == DataManagerScript.Instance.userData.seq).User.GOLD = 10);
        ClickLabel("はい");
        Assert.True(RunUntil(() => Shows("ErrorBox(Clone)"), 5));
        Assert.Equal("ERR_GOLD_SHORT", TextOf("ErrorText"));
        Assert.Equal(2, Server(a => a.Weapons.Count));
        // The refusal leaves two weapons on the server and the client's gold at 1000.
        Assert.Equal(1000, DataManagerScript.Instance.userData.gold);
    }

    // ---- helpers ----

    // Each start is a new process of the app: the statics an earlier start left (the billing controller and
    // extensions Purchaser keeps, bound to that start's Purchaser) are gone, and the store has no payments set.
    static void FreshProcess()
    {
        // Reflection looks these private static fields up by name; if one is renamed, GetField
        // returns null and the SetValue call throws NullReferenceException.
        typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        typeof(Purchaser).GetField("m_StoreExtensionProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // The store is reset together with the statics, so any payment set by PayNext in an
        // earlier start is cleared.
        StandInStore.Reset();
    }

    static string Sha256(string s)
    {
        // SHA256.HashData hashes the UTF-8 bytes in a single call; each byte becomes two lowercase
        // hex digits, giving 64 characters.
        var h = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(s));
        return string.Concat(h.Select(b => b.ToString("x2")));
    }
}
