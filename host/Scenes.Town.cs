// Scene table: MainScene (the town) and StageSelectScene (beyond the town edge).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    // Where the town's shops and people stand (x, z). A tap opens the nearest ActionObject within 10 (treasure box: 5),
    // so they stand well apart; the companions line up away from the shops.
    public static readonly Vector3 TownStart = new Vector3(0f, 0f, 0f);
    public static readonly Vector3 TownCloset = new Vector3(0f, 0f, 25f);
    public static readonly Vector3 TownTreasureBox = new Vector3(-25f, 0f, 25f);
    public static readonly Vector3 TownQuester = new Vector3(25f, 0f, 25f);
    public static readonly Vector3 TownToolStore = new Vector3(50f, 0f, 0f);
    public static readonly Vector3 TownBlacksmith = new Vector3(50f, 0f, 25f);
    public static readonly Vector3 TownDarkStore = new Vector3(-50f, 0f, 0f);
    public static readonly Vector3 TownSoulStore = new Vector3(-50f, 0f, 25f);
    public static readonly Vector3 TownInnStore = new Vector3(25f, 0f, -25f);
    public static readonly Vector3 TownRobot = new Vector3(10f, 0f, 10f);
    public static readonly Vector3 TownSister = new Vector3(-10f, 0f, 10f);
    public static readonly Vector3 TownMob = new Vector3(10f, 0f, -12f);
    public static readonly Vector3 TownEdge = new Vector3(0f, 0f, -60f);
    public static Vector3 TownCompanionPlace(int n) { return new Vector3(-30f + 6f * n, 0f, -25f); }

    static void MainScene()
    {
        Obj("Init").AddComponent<Init>();   // the scene's setup: frame rate, uncovers the screen
        var mainCamera = Camera("Main Camera", new Vector3(0f, 12f, -14f));
        var panel = Canvas();
        var canvas = panel.parent;

        // the stick (TownPlayer shows both halves where the left thumb lands)
        UI("Controller1", canvas).AddComponent<Image>();
        UI("Controller2", canvas).AddComponent<Image>();
        var hp = UI("HpPanel", canvas);

        // cameras TownPlayer and the closet use; the marker over a shop in reach
        var equipCamera = Obj("EquipCamera", new Vector3(0f, 2f, 20f));
        equipCamera.AddComponent<Camera>();
        Obj("Marker").AddComponent<MarkerScript>();

        // the hero: model placeholder replaced at Start by Prefabs/Chr/<soul>, dash particles, a body for the town edge
        var player = Obj("Player", TownStart, "PlayerParent");
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<Animator>().controllerName = "TownPlayer";
        var model = Obj("Model", player.transform, "Model");
        Obj("Character", model.transform, "Character");
        var dash = Obj("DashEffect", player.transform).AddComponent<ParticleSystem>();
        var townPlayer = player.AddComponent<TownPlayer>();
        townPlayer.dashObject = dash;

        // the shops and the room's furniture: TownPlayer knows them by their instance names
        ActionObject("closetD(Clone)", TownCloset, "Closet");
        ActionObject("treasure_box(Clone)", TownTreasureBox, "TreasureBox");
        ActionObject("Quester(Clone)", TownQuester, null);
        ActionObject("ToolStore(Clone)", TownToolStore, null);
        ActionObject("Blacksmith(Clone)", TownBlacksmith, null);
        ActionObject("DarkStore(Clone)", TownDarkStore, null);
        ActionObject("SoulStore(Clone)", TownSoulStore, null);
        ActionObject("InnStore(Clone)", TownInnStore, null);

        // the souls waiting in town: one TownCompanion per companion entry (comData, in soulData order), but not
        // the soul the hero wears
        var dm = DataManagerScript.Instance;
        if (dm != null && dm.comData != null)
        {
            int place = 0;
            for (int i = 0; i < dm.comData.Count; i++)
            {
                if (dm.userData != null && dm.comData[i].soulData.seq == dm.userData.soulSeq) continue;
                var cmp = Obj("TownCompanion" + i, TownCompanionPlace(place++), "CompanionParent");
                cmp.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                cmp.AddComponent<Animator>().controllerName = "TownPlayer";
                var cmpModel = Obj("Model", cmp.transform, "Model");
                Obj("Character", cmpModel.transform, "Character");
                Obj("EquipCamera", cmp.transform).AddComponent<Camera>();
                cmp.AddComponent<TownCompanion>().comIdx = i;
            }
        }

        // townspeople
        var mob = Obj("Mob", TownMob);
        mob.AddComponent<Animator>().controllerName = "TownPlayer";
        mob.AddComponent<MobScript>();
        Obj("Sister", TownSister).AddComponent<SisterScript>();

        // the robot with its TV: the TV button goes on TwitterCanvas; the TV box (closed by its "NoButton") sits on
        // a canvas of its own, since watching hides the town's canvases and camera
        var twitter = UI("TwitterCanvas", null);
        twitter.AddComponent<Canvas>();
        UI("MainPanel", twitter.transform);
        var tvCamera = Obj("TvCamera", new Vector3(10f, 2f, 14f));
        tvCamera.AddComponent<Camera>();
        Obj("Robot", TownRobot).AddComponent<RobotScript>();
        var movieCanvas = UI("MovieCanvas", null);
        movieCanvas.AddComponent<Canvas>();
        var movieBox = UI("MovieBox", movieCanvas.transform, "テレビを見てソウルストーンをもらいますか？");
        movieBox.SetActive(false);
        ButtonObj("YesButton", movieBox.transform, "はい");
        var no = ButtonObj("NoButton", movieBox.transform, "いいえ");
        var noScript = no.AddComponent<MovieNoButtonScript>();
        noScript.tvCameraObject = tvCamera;
        noScript.uiObject = canvas.gameObject;
        noScript.twObject = twitter;
        noScript.hpObject = hp;
        noScript.movieBoxObj = movieBox;
        noScript.mainCameraObject = mainCamera;

        // the mail button with its counter badge, and the option button
        var mail = ButtonObj("MailButton", canvas, "メール");
        mail.AddComponent<MailButtonScript>();
        UI("Text", UI("MailCounter", mail.transform).transform, "0");
        mail.AddComponent<MailCounterScript>();
        ButtonObj("OptionButton", canvas, "オプション").AddComponent<OptionButtonScript>();

        // the way out of town
        var edge = Obj("TownEdge", TownEdge);
        edge.AddComponent<SphereCollider>().isTrigger = true;
        edge.transform.localScale = new Vector3(8f, 8f, 8f);
        edge.AddComponent<TownEdgeScript>();
    }

    static GameObject ActionObject(string name, Vector3 position, string controller)
    {
        var go = Obj(name, position, "ActionObject");
        if (controller != null) go.AddComponent<Animator>().controllerName = controller;
        return go;
    }

    static void StageSelectScene()
    {
        Camera();
        Canvas();
        Obj("StageSelectStart").AddComponent<StageSelectStartScript>();
    }
}
