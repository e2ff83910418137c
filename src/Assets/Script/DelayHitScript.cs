using System.Collections;
using UnityEngine;

public class DelayHitScript : MonoBehaviour
{
    // 親オブジェクト
    [HideInInspector]
    public GameObject parentObj;

    // 発生までの時間（秒）
    [HideInInspector]
    public float delayTime;

    // 出現させるコライダー名
    [HideInInspector]
    public string coliderName=string.Empty;

    // 存続時間（秒）
    [HideInInspector]
    public float existTime;

    // 回数
    [HideInInspector]
    public float time = 1;

    // 次の弾発射までの時間（秒）
    [HideInInspector]
    public float timeTime;

    // ダメージ倍率
    [HideInInspector]
    public float dmgRate= 1;

    // ノックバック値
    [HideInInspector]
    public float knockbackValue= 0;

    // Use this for initialization
    void Start()
    {
        // Coroutine is started once per instance, so the configured fields must be set before
        // Start runs.
        StartCoroutine (Colider(delayTime));
    }

    // Update is called once per frame
    void Update()
    {        
    }

    /// <summary>
    /// Waits waitTime seconds, then spawns the effect prefab "time" times, waiting timeTime after
    /// each spawn (including the last); because the loop compares an int to the float, time = 2.5
    /// gives three spawns (i = 0, 1, 2).
    /// </summary>
    IEnumerator Colider(float waitTime){

        // 遅延時間分待つ
        yield return new WaitForSeconds (waitTime);

        // 指定回数生成
        for (int i = 0; i < time; i++) {
            
            // 生成
            GameObject obj = Instantiate (Resources.Load ("Prefabs/Effect/" + coliderName)) as GameObject;
            // Copies the parent's position as a new vector, so the spawn point is fixed at this
            // moment.
            obj.transform.position = new Vector3 (parentObj.transform.position.x,  parentObj.transform.position.y,  parentObj.transform.position.z);
            // Adds the parent's Euler angles to the prefab's own angles, axis by axis; a prefab
            // tilted 90° on x under a parent turned 30° on y ends at (90, 30, 0).
            obj.transform.rotation = Quaternion.Euler( parentObj.transform.rotation.eulerAngles.x + obj.transform.rotation.eulerAngles.x,   parentObj.transform.rotation.eulerAngles.y + obj.transform.rotation.eulerAngles.y,   parentObj.transform.rotation.eulerAngles.z + obj.transform.rotation.eulerAngles.z);
            // Parenting after placement keeps the world pose and then makes the effect move with
            // the parent.
            obj.transform.parent = parentObj.transform;
            obj.GetComponent<ParticleHitTestScript>().parentObject = parentObj;
            obj.GetComponent<ParticleHitTestScript>().knockbackValue = knockbackValue;
            obj.GetComponent<ParticleHitTestScript>().dmgRate = dmgRate;
            // Each spawned effect is destroyed existTime seconds after its creation, independently
            // of the loop.
            Destroy (obj, existTime);

            // 次の弾発射までの時間分待つ
            yield return new WaitForSeconds (timeTime);

        }
    
    }

}
