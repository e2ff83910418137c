// Scene table: ResultScene (to be filled).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void ResultScene()
    {
        Camera();
        Canvas();
    }
}
