// Scene table: BattleScene (a dungeon floor), BossScene (the boss floor) and TutorialScene (the tutorial floor).
// The hero ("Player"), the stick, the bars, the cameras, the EndManager and the floor's gates, as the scripts find them.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    // Where things stand on a floor (x, z). The hero starts in the middle; EnemyFactory spawns on the square 20 away;
    // the gates stand apart so that a walk touches only one; a barrel stands just before the hero.
    public static readonly Vector3 FloorStart = Vector3.zero;
    public static readonly Vector3 FloorNextGate = new Vector3(0f, 0f, 15f);
    public static readonly Vector3 FloorEscapeGate = new Vector3(0f, 0f, -15f);
    public static readonly Vector3 FloorBossGate = new Vector3(15f, 0f, 0f);
    public static readonly Vector3 FloorBarrel = new Vector3(0f, 0f, 3f);
    public static readonly Vector3 FloorTrap = new Vector3(-10f, 0f, -10f);
    // the boss floor: EntranceObjScript puts walls behind the entrance (z -40.8) and the boss at (-26.4, 0, 0)
    public static readonly Vector3 BossStart = new Vector3(-24f, 0f, -45f);
    public static readonly Vector3 BossGoal = new Vector3(-26.4f, 0f, 20f);
    // the tutorial floor: the gate out at the far end
    public static readonly Vector3 TutorialGate = new Vector3(0f, 0f, 30f);
    public static readonly Vector3 TutorialEliminator = new Vector3(12f, 0f, 12f);

    static void BattleScene()
    {
        Obj("Init").AddComponent<Init>();   // the scene's setup: frame rate, uncovers the screen
        var floor = Floor(FloorStart, true);
        var factory = Obj("EnemyFactory", FloorStart);
        Trigger(factory, 40f);
        floor.ef = factory.AddComponent<EnemyFactory>();
        floor.nextFloorObj = Gate("NextFloorGate", FloorNextGate, 0);
        floor.escapeObj = Gate("EscapeGate", FloorEscapeGate, 1);
        Gate("BossGate", FloorBossGate, 2);

        // a barrel (Hit breaks it: a recovery drop) and a trap
        var barrel = Obj("barrelD(Clone)", FloorBarrel);
        barrel.AddComponent<MeshRenderer>();
        barrel.AddComponent<SphereCollider>().radius = 0.8f;
        barrel.AddComponent<CullingColliderScript>();
        var trap = Obj("Trap", FloorTrap, "Trap");
        Trigger(trap, 1.5f);
        trap.AddComponent<TrapExplosionScript>();
    }

    static void BossScene()
    {
        Obj("Init").AddComponent<Init>();   // the scene's setup: frame rate, uncovers the screen
        var floor = Floor(BossStart, true);
        // leaving the entrance calls the boss; the goal opens when the boss is gone (BossScript.OnDestroy)
        var entrance = Obj("EntranceObj", BossStart);
        Trigger(entrance, 4f);
        entrance.AddComponent<EntranceObjScript>();
        floor.escapeObj = Gate("EscapeGate", BossGoal, 1);
        // GoalObj shuts the exit in: a solid body around it (the hero stays 2.9 off the gate) until it is hidden
        var goal = Obj("GoalObj", BossGoal - new Vector3(0f, 0f, 4f));
        goal.AddComponent<MeshRenderer>();
        goal.AddComponent<SphereCollider>().radius = 6f;
    }

    static void TutorialScene()
    {
        Obj("Init").AddComponent<Init>();   // the scene's setup: frame rate, uncovers the screen
        BattleView(FloorStart, false);
        Hero(FloorStart);
        Obj("EndManager").AddComponent<EndManagerTutorial>();

        // leaving the start shows the tutorial's signs
        var entrance = Obj("EntranceObj", FloorStart);
        Trigger(entrance, 4f);
        foreach (var sign in new[] { "TutorialMove", "TutorialAttack", "TutorialSkill" })
            Obj(sign, entrance.transform).SetActive(false);
        entrance.AddComponent<EntranceObjTutorialScript>();
        Gate("TutorialGate", TutorialGate, 1);

        // the Eliminator shows its attack (ElimAtk on its Attack1 state spins it and fires ElimShoot_01..03): the spin
        // throws the shots of ElimShoot_01 all around it, 6 far, in a short burst that hits a body once (02 and 03 show)
        var elim = Obj("Eliminator", TutorialEliminator, "EnemyParent");
        elim.AddComponent<Rigidbody>();
        elim.AddComponent<SphereCollider>().radius = 1f;
        elim.AddComponent<Animator>().controllerName = "Eliminator";
        var model = Obj("ModelObject", elim.transform, "Model");
        Obj("eliminator", model.transform, "Enemy");
        for (int i = 1; i <= 3; i++)
        {
            var shot = Obj("ElimShoot_0" + i, model.transform, i == 1 ? "EliminatorShot" : null).AddComponent<ParticleSystem>();
            shot.playOnAwake = false;
            shot.duration = 0.4f;
            shot.radius = 6f;
        }
        Obj("BlobShadowProjector", elim.transform);
        var search = Obj("searchObj", elim.transform);
        Trigger(search, 5f);
        search.AddComponent<EnemySearchObjScript>();
        elim.AddComponent<Eliminator>();
    }

    // The parts every dungeon floor has: view, hero, EndManager, the companion's creator. Answers the EndManager.
    static EndManager Floor(Vector3 start, bool cameraButton)
    {
        var panel = BattleView(start, cameraButton);
        UI("ClearRateText", panel, "").AddComponent<ClearRateScript>();
        Hero(start);
        var end = Obj("EndManager").AddComponent<EndManager>();
        end.youDiedObj = Resources.Load("Prefabs/UI/YouDied") as GameObject;
        Obj("CompanionCreater").AddComponent<CompanionCreaterScript>();
        return end;
    }

    // Cameras and screen: "ParentCameraObject"/"ChrCamera" follows the hero, "CameraController" looks around (pause),
    // "EndCamera" shows the end; MainPanel holds the stick (and on dungeon floors the clear rate), the bars sit in RB_PREFAB_VSPLIT_with_camera.
    static Transform BattleView(Vector3 start, bool cameraButton)
    {
        var parentCamera = Obj("ParentCameraObject", start);
        var chrCamera = Obj("ChrCamera", parentCamera.transform, "MainCamera");
        chrCamera.transform.localPosition = new Vector3(0f, 12f, -14f);
        chrCamera.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
        chrCamera.AddComponent<Camera>();
        chrCamera.AddComponent<MainCamera>();
        var look = Obj("CameraController", start, "MainCamera");
        look.AddComponent<Camera>();
        Obj("EndCamera", start + new Vector3(0f, 5f, -10f)).AddComponent<Camera>();

        var panel = Canvas();
        var canvas = panel.parent;
        UI("Controller1", panel).AddComponent<Image>();
        UI("Controller2", panel).AddComponent<Image>();
        if (cameraButton)
        {
            // CameraButton starts before StopBattleButton hides it
            var camButton = ButtonObj("CameraButton", canvas);
            camButton.transform.position = new Vector3(1130f, 670f, 0f);
            camButton.AddComponent<CameraButtonScript>();
            var stop = ButtonObj("StopBattleButton", canvas);
            stop.transform.position = new Vector3(1230f, 670f, 0f);
            stop.AddComponent<StopBattleButtonScript>();
        }
        else
        {
            var stop = ButtonObj("StopButton", canvas);
            stop.transform.position = new Vector3(1230f, 670f, 0f);
            stop.AddComponent<StopButtonScript>();
        }

        var bars = Obj("RB_PREFAB_VSPLIT_with_camera");
        var hpBar = Obj("HPBar", bars.transform);
        hpBar.AddComponent<MeshRenderer>();
        hpBar.AddComponent<HPBarScript>();
        var spBar = Obj("SPBar", bars.transform);
        spBar.AddComponent<MeshRenderer>();
        spBar.AddComponent<SPBarScript>();
        return panel;
    }

    // The hero: Player on "Player" (model placeholder under "ModelObject", replaced at Start; enemy shots aim at it), the
    // body a standing capsule (the drops fly to 2 above the feet), the enemy activator (the view's range shows
    // enemies) and EnemySearch with the hero's two target markers.
    static Player Hero(Vector3 start)
    {
        var player = Obj("Player", start, "PlayerParent");
        player.AddComponent<Rigidbody>().drag = 8f;
        player.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<Animator>().controllerName = "SwdAnim";
        var model = Obj("ModelObject", player.transform, "Model");
        Obj("Character", model.transform, "Character");
        Obj("BlobShadowProjector", player.transform);
        var target = Obj("Target", player.transform);
        target.SetActive(false);
        var target2 = Obj("Target2", player.transform);
        target2.SetActive(false);
        var activator = Obj("EnemyActivator", player.transform);
        Trigger(activator, 30f);
        activator.AddComponent<EnemyActivatorScript>();
        var search = Obj("EnemySearch", player.transform);
        Trigger(search, 3f);
        var hero = player.AddComponent<Player>();
        hero.target = target;
        hero.target2 = target2;
        search.AddComponent<EnemySearch>().pc = hero;
        return hero;
    }

    static GameObject Gate(string name, Vector3 position, int clearKbn)
    {
        var gate = Obj(name, position);
        Trigger(gate, 1.5f);
        gate.AddComponent<GateScript>().clearKbn = clearKbn;
        Obj("Portal", gate.transform).AddComponent<RotatePortalScript>();   // the gate's portal faces the camera
        return gate;
    }

    static void Trigger(GameObject go, float radius)
    {
        var c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = radius;
    }
}
