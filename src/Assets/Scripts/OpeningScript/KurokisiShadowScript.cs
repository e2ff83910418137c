/*
 * A shadow that stands 20 units from where it was spawned, turns to face the player, and after 0.5
 * s slides toward a point past the player while carrying a damaging pillar. It removes itself with
 * a burst after 2 s. playerObj must be set before Start runs, since Start reads it to aim.
 */
using UnityEngine;
using System.Collections;

public class KurokisiShadowScript : MonoBehaviour
{
    Vector3 targetPosition;
    bool executeFlg;

    float delay = 0.5f;
    [System.NonSerialized]
    public GameObject playerObj;
    [System.NonSerialized]
    public GameObject parentObject;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        //生成時、手前２０にいる自分の座標取得
        transform.position = transform.position + transform.forward * 20;
        var sphere = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
        var sphereObj = Instantiate(sphere) as GameObject;
        sphereObj.transform.position =
            new Vector3(transform.position.x, 1, transform.position.z);
        Destroy(sphereObj, 2);

        //ベクトルの差で回転を決定
        float aim = GetAim(new Vector2(transform.position.z, transform.position.x), new Vector2(playerObj.transform.position.z, playerObj.transform.position.x));
        transform.eulerAngles = new Vector3(0, aim, 0);

        //目的地はプレイヤー方向に
        targetPosition = transform.position + transform.forward * 30;
        StartCoroutine(ExecuteTrigger(delay));
        StartCoroutine(DestroyTrigger(2));
    }

    void Update()
    {
        if(Time.timeScale == 0) return;
        if(executeFlg)
            transform.position = Vector3.Lerp(transform.position, targetPosition, 3 * Time.deltaTime);
    }

    //自分とプレイヤーの角度を計算
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        //２点間の差分を取る
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        //xとｙの2点から角度を求める
        float rad = Mathf.Atan2(dy, dx);
        //rad単位である角度をdeg単位に変せする
        return rad * Mathf.Rad2Deg;
    }

    IEnumerator ExecuteTrigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        executeFlg =true;

        var pillar = (GameObject)Resources.Load("Prefabs/Effect/pillarEffect");
        var pillarObj = Instantiate(pillar) as GameObject;
        pillarObj.transform.position =
            new Vector3(transform.position.x, transform.position.y + 3, transform.position.z);
        pillarObj.transform.rotation = transform.rotation;
        pillarObj.transform.SetParent(gameObject.transform);
        // The pillar is a child of the shadow so it moves with it. Its damage is credited to the
        // boss through parentObject, with rate 1.5 and knock 30, and it lasts 0.75 s.
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().parentObject = parentObject;
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().rate = 1.5f;
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().knockRate = 30;
        Destroy(pillarObj, 0.75f);
    }

    IEnumerator DestroyTrigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        var sphere = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
        var sphereObj = Instantiate(sphere) as GameObject;
        sphereObj.transform.position =
            new Vector3(transform.position.x, 1, transform.position.z);
        Destroy(sphereObj, 2);
        Destroy(this.gameObject);
    }
}
