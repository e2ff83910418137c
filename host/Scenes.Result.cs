// Scene table: ResultScene. "ResultInit" (ResultInitScript) tallies the run kept in DataManagerScript.getData and
// CommonManagerScript (escapeFlg, bossFlg, cmpNum), fills the texts it finds by name (GetExp, GetGold, GetSoul), the
// level gauge "UserResult" (Lv, Name, Exp = green bar, AddExp = yellow bar) and the list "Content" (one
// Prefabs/Menu/Node/Item per item, weapon and accessory), then sends update_result2.php. "BackButton"
// (ResultBackScript) leads on once the update is done.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void ResultScene()
    {
        Obj("Init").AddComponent<Init>();   // the scene's setup: frame rate, uncovers the screen
        Camera();
        var panel = Canvas();
        UI("TitleText", panel, "RESULT");
        UI("GetExp", panel, "");
        UI("GetGold", panel, "");
        UI("GetSoul", panel, "");

        var user = UI("UserResult", panel);
        UI("Lv", user.transform, "");
        UI("Name", user.transform, "");
        UI("Exp", user.transform).AddComponent<Image>();
        UI("AddExp", user.transform).AddComponent<Image>();

        var scroll = UI("ItemScrollView", panel);
        var viewport = UI("Viewport", scroll.transform);
        UI("Content", viewport.transform);

        ButtonObj("BackButton", panel, "戻る").AddComponent<ResultBackScript>();
        Obj("ResultInit").AddComponent<ResultInitScript>();
    }
}
