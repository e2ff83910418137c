// Scene table: the first scene (title, PrepareScript) with the global managers that live on (DontDestroyOnLoad).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void TitleScene()
    {
        // The managers are built before the scene's own objects. Later scenes reach them through
        // their Instance properties.
        Managers();
        Camera();
        var panel = Canvas();
        var title = UI("TitleObj", panel, "魔王と迷宮");
        UI("LogoText", panel, "BLUE LANTERN");
        var touch = UI("TouchToStartText", panel, "TOUCH TO START");
        // PrepareScript gets its title and touch texts through public fields, set here the way the
        // inspector would set them.
        var prepare = Obj("PrepareObject").AddComponent<PrepareScript>();
        prepare.titleObj = title;
        prepare.touchToStartText = touch;
    }

    // The global managers of the first scene; each keeps itself through DontDestroyOnLoad.
    static void Managers()
    {
        Obj("DataManager").AddComponent<DataManagerScript>();
        Obj("CommonManager").AddComponent<CommonManagerScript>();
        var bgm = Obj("BGMManager");
        bgm.AddComponent<AudioSource>();
        bgm.AddComponent<BGMManagerScript>();
        Obj("SceneManager").AddComponent<SceneManagerScript>();
        // The fade overlay has its own Canvas but is named "Fade", so lookups of "Canvas" still
        // find the scene's UI.
        var fade = UI("Fade", null);
        fade.AddComponent<Canvas>();
        fade.AddComponent<FadeImage>();
        fade.AddComponent<Fade>();
        Obj("AdMobManager").AddComponent<AdMobManagerScript>();
        Obj("EquipManager").AddComponent<EquipManagerScript>();
        Obj("SpecialMoveManager").AddComponent<SpecialMoveManagerScript>();
        Obj("Purchaser").AddComponent<Purchaser>();
    }
}
