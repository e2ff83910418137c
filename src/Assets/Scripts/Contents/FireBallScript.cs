/*
 * Keeps a fire ball circling its owner. Start records the starting yaw and the height above
 * parentObject, and each unpaused Update advances that yaw and puts the ball radius units out
 * along it from the owner. The ball destroys itself once the owner is gone.
 */
using UnityEngine;

// イブリスのソウル（soulSeq 12）の火球（Prefabs/Effect/FireBall）。持ち主の周りを回り続ける。
// 当たり判定は子の FireMeshGlow（FireBallScript2）
public class FireBallScript : MonoBehaviour
{
    public GameObject parentObject;

    // 回転半径と速さ（度/秒）
    private float radius = 3.0f;
    private float rotSpeed = 180f;

    private float angle;
    private float height;

    void Start()
    {
        angle = transform.rotation.eulerAngles.y;
        height = transform.position.y - parentObject.transform.position.y;
    }

    void Update()
    {
        if (Time.timeScale == 0) return;

        // 持ち主がいなくなったら消える
        if (parentObject == null)
        {
            Destroy(gameObject);
            return;
        }

        // At 180 degrees per second, one full circle takes 2 seconds.
        angle += rotSpeed * Time.deltaTime;
        transform.rotation = Quaternion.Euler(0, angle, 0);
        transform.position = parentObject.transform.position + new Vector3(0, height, 0) + transform.rotation * Vector3.forward * radius;
    }
}
