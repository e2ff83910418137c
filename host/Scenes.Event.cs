// Scene table: EventScene (to be filled).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void EventScene()
    {
        Camera();
        Canvas();
    }
}
