/*
 * Keeps a speech bubble on screen above its target. Start caches the RectTransform and places the
 * bubble once, then every Update projects the point height units above target through Camera.main.
 * The bubble destroys itself when target is gone.
 */
using UnityEngine;

// 吹き出し（Prefabs/UI/Hukidasi、Text と同じオブジェクト）。話している相手の頭の上を画面上で追いかける
public class HukidasiScript : MonoBehaviour
{
    [System.NonSerialized]
    public Transform target;

    private RectTransform rectTransform;

    // 頭の上の高さ
    private float height = 4.0f;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        Follow();
    }

    void Update()
    {
        Follow();
    }

    void Follow()
    {
        // 話し手がいなくなったら吹き出しも消す
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, new Vector3(target.position.x, target.position.y + height, target.position.z));
    }
}
