/*
 * Keeps one instance across scene loads, reachable through Instance, that holds the current scene
 * type and starts at start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagerScript : MonoBehaviour {

    public enum SceneType : int
    {
        start    = 0,
        back     = 1,
        browsing = 2,
    }

    [HideInInspector]
    public SceneType sceneType;

    public static SceneManagerScript Instance { get; private set; }

    private void Awake()
    {
        // 自身をstaticなインスタンスへ格納
        if (Instance != null) {
            // A later copy destroys itself, so the first instance stays the one stored in
            // Instance.
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // 削除されないようにする
        DontDestroyOnLoad(gameObject);

        sceneType = SceneType.start;
    }


}
