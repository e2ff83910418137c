// The host's part of the start, shared by the host program and the tests: engine settings, the scene table,
// the first scene, and reading the screen.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class HostGame
{
    public const string FirstScene = "TitleScene";

    // Points the engine at the server stand-in and the data folder, then loads the title scene.
    public static void Boot(string serverUrl, string dataDir)
    {
        Engine.ServerUrl = serverUrl;
        Engine.DataPath = dataDir;
        Engine.Reset();
        SceneTable.Register();
        Engine.LoadSceneNow(FirstScene);
    }

    // An active object by name or path, the scene's roots first, then any child.
    public static GameObject FindActive(string name)
    {
        return GameObject.Find(name)
            ?? Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    // The active button whose label reads so.
    public static Button ButtonLabelled(string label)
    {
        return Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.activeInHierarchy && LabelOf(b) == label);
    }

    // A button's label: the text of its child "Text", or "NameText" for list entries, written as Look prints it.
    public static string LabelOf(Component button)
    {
        return button.transform.Cast<Transform>().Where(c => c.name == "Text" || c.name == "NameText")
            .Select(c => Shown(c.GetComponent<Text>().text)).FirstOrDefault();
    }

    // A text as Look prints it: a line break written " / ".
    static string Shown(string text) { return text.Replace("\n", " / "); }

    // The scene: active objects and the texts on screen.
    public static string Look()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + Engine.ActiveScene);
        foreach (var go in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            Tree(go.transform, 1, sb);
        return sb.ToString();
    }

    static void Tree(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponents<Text>().FirstOrDefault();
        var line = new string(' ', depth * 2) + t.gameObject.name;
        if (text != null && text.text.Length > 0) line += "  \"" + Shown(text.text) + "\"";
        var button = t.GetComponents<Button>().FirstOrDefault();
        if (button != null) line += button.interactable ? "  [button]" : "  [button off]";
        sb.AppendLine(line);
        foreach (Transform c in t) Tree(c, depth + 1, sb);
    }
}
