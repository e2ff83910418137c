// Scene table: BattleScene, BossScene, TutorialScene (to be filled).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void BattleScene()
    {
        Camera();
        Canvas();
    }
    static void BossScene()
    {
        Camera();
        Canvas();
    }
    static void TutorialScene()
    {
        Camera();
        Canvas();
    }
}
