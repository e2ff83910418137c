// Scene table: LoadScene (LoadObjScript: prefabs, master data, system check, login, user tables, then the next scene).
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void LoadScene()
    {
        Camera();
        var panel = Canvas();

        // the message line (LoadObjScript.text), the two gauges (found by name) and their percentages
        var text = UI("LoadingText", panel, "Now Loading...");
        UI("LoadingGaugeBack1", panel).AddComponent<Image>();
        UI("LoadingGauge1", panel).AddComponent<Image>();
        var loadText1 = UI("LoadText1", panel, "0%");
        UI("LoadingGaugeBack2", panel).AddComponent<Image>();
        UI("LoadingGauge2", panel).AddComponent<Image>();
        var loadText2 = UI("LoadText2", panel, "0%");

        // LoadObjScript keeps itself (DontDestroyOnLoad); the prefabs it warms up go under a scene object
        var loadObjects = Obj("LoadObjects");
        var load = Obj("LoadObj").AddComponent<LoadObjScript>();
        load.loadTransform = loadObjects.transform;
        load.text = text.GetComponent<Text>();
        load.loadText1 = loadText1.GetComponent<Text>();
        load.loadText2 = loadText2.GetComponent<Text>();
        load.audiomixer = new AudioMixer { name = "AudioMixer" };
    }
}
