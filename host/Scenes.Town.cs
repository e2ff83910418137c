// Scene table: MainScene, StageSelectScene (to be filled).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void MainScene()
    {
        Camera();
        Canvas();
    }
    static void StageSelectScene()
    {
        Camera();
        Canvas();
    }
}
