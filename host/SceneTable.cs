// The host's scene table: for each scene the code loads, the objects whose scripts Unity would start there, with
// their names, tags and inspector references. Scripts run as in Unity: Awake/OnEnable once the builder has set the
// references, Start before the first Update. One file per scene (Scenes.*.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Maps scene names to their builders. A key must equal the name passed to
    /// SceneManager.LoadScene, such as "EventScene", which Human and the inn menu load.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["TitleScene"] = TitleScene;
        Engine.Scenes["LoadScene"] = LoadScene;
        Engine.Scenes["MainScene"] = MainScene;
        Engine.Scenes["StageSelectScene"] = StageSelectScene;
        Engine.Scenes["BattleScene"] = BattleScene;
        Engine.Scenes["BossScene"] = BossScene;
        Engine.Scenes["TutorialScene"] = TutorialScene;
        Engine.Scenes["EventScene"] = EventScene;
        Engine.Scenes["ResultScene"] = ResultScene;
        Engine.Scenes["ToolScene"] = ToolScene;
    }

    // ---- building blocks ----
    public static GameObject Obj(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the child keeps its local position instead of being
        // moved to hold its place in the world.
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    public static GameObject Obj(string name, Vector3 position, string tag = null)
    {
        var go = Obj(name, null, tag);
        go.transform.position = position;
        return go;
    }

    // A UI element (RectTransform), with a Text when text is given.
    public static GameObject UI(string name, Transform parent, string text = null)
    {
        var go = Obj(name, parent);
        go.GetComponent<RectTransform>();
        if (text != null) go.AddComponent<Text>().text = text;
        return go;
    }

    public static GameObject ButtonObj(string name, Transform parent, string label = null)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        // The label sits on a child named "Text", the same child name the menu code looks up on
        // its buttons.
        if (label != null) UI("Text", go.transform, label);
        return go;
    }

    // "Canvas" with its "MainPanel", as every scene's UI has.
    public static Transform Canvas()
    {
        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        // This returns the panel, not the canvas. Scripts reach the UI through Find("Canvas") and
        // then its child "MainPanel", so both names must stay.
        return UI("MainPanel", canvas.transform).transform;
    }

    public static GameObject Camera(string name = "Main Camera", Vector3? position = null)
    {
        // The "MainCamera" tag is what Camera.main searches for.
        var go = Obj(name, null, "MainCamera");
        go.AddComponent<Camera>();
        if (position.HasValue) go.transform.position = position.Value;
        return go;
    }
}
