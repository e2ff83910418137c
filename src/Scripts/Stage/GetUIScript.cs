/*
 * Shows a pickup label above the first object tagged targetName. Start applies color, finds the
 * target, places the label and schedules destruction after lifeTime. Each unpaused Update raises
 * the label by 3 units per second and lowers its alpha.
 */
using UnityEngine;
using UnityEngine.UI;

// 拾った物の表示（Prefabs/UI/GetUI、Text と同じオブジェクト）。拾ったキャラの頭上に color の文字で出て、浮かびながら消える
public class GetUIScript : MonoBehaviour
{
    /// <summary>
    /// Public but not serialized, so callers set color and targetName in code before Start runs.
    /// </summary>
    [System.NonSerialized]
    public Color color = Color.white;

    // 拾ったキャラのタグ
    [System.NonSerialized]
    public string targetName = "PlayerParent";

    private Transform target;
    private RectTransform rectTransform;
    private Text text;
    private float v;

    // 表示時間（秒）
    private float lifeTime = 1.5f;

    void Start ()
    {
        rectTransform = GetComponent<RectTransform>();
        text = GetComponent<Text>();
        text.color = color;

        GameObject targetObj = GameObject.FindGameObjectWithTag(targetName);
        if (targetObj != null)
        {
            target = targetObj.transform;
        }
        Move();
        Destroy(gameObject, lifeTime);
    }

    void Update ()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        v += 3f * Time.deltaTime;
        Move();

        // だんだん透明に
        Color c = text.color;
        // With alpha 1 and lifeTime 1.5, alpha falls by about 0.67 per second and reaches 0 as the
        // object is destroyed.
        c.a -= Time.deltaTime / lifeTime;
        text.color = c;
    }

    void Move()
    {
        if (target != null)
        {
            // If no tagged object was found, the label is never moved from where it was created.
            rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, new Vector3(target.position.x, target.position.y + 3f + v, target.position.z));
        }
    }
}
