// Scene table: LoadScene (to be filled).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void LoadScene()
    {
        Camera();
        Canvas();
    }
}
