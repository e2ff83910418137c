// Scene table: EventScene. The event manager starts the script EventNNNN for CommonManagerScript.eventNo; the actors,
// the event camera (tag MainCamera) and the effects come from the prefab data. The scene itself has no camera (the
// credits events show only their texts). UI: "Canvas/MainPanel" (speech bubbles, credits texts) with the SkipButton
// in the top-right corner (the events hide it with GameObject.Find("SkipButton").SetActive(false), and
// CommonManagerScript.IsEventButton keeps a tap on it from advancing a line), and "EvalCanvas/MainPanel" where event
// 8 puts the review box.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void EventScene()
    {
        var panel = Canvas();
        var skip = ButtonObj("SkipButton", panel, "SKIP");
        skip.AddComponent<SkipButtonScript>();
        var rt = skip.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(160, 60);
        rt.position = new Vector3(Screen.width - 100, Screen.height - 50, 0);

        var eval = UI("EvalCanvas", null);
        eval.AddComponent<Canvas>();
        UI("MainPanel", eval.transform);

        Obj("EventManager").AddComponent<EventManagerScript>();
    }
}
