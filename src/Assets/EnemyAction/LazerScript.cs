/*
 * Draws a laser from this object's x/z at a fixed height, straight along its forward direction for
 * up to 50 units. It moves an impact marker to where the laser ends, and damages the player or
 * companion the ray hits.
 */
using UnityEngine;

public class LazerScript : MonoBehaviour
{
	LineRenderer lr;//線に関するコンポーネント
	public GameObject impactObj;//レーザーの終点を表現するオブジェクト
    public float height = 3;
    GameObject cameraObject;
    // Use this for initialization
    void Start()
	{
         lr = GetComponent<LineRenderer>();//線表示させるのに必要なコンポーネントを取得
        cameraObject = GameObject.Find("ParentCameraObject");
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }
        lr.SetPosition(0, new Vector3(transform.position.x, height, transform.position.z)); //レーザー(線)のスタート地点を設定

        RaycastHit rh;
        // The ray starts at height, not at the object's own y.
        if (Physics.Raycast(new Vector3(transform.position.x, height, transform.position.z), transform.forward, out rh, 50))
        {
            lr.SetPosition(1, rh.point);//レーザーの終点をRayの衝突に位置
            impactObj.transform.position = rh.point;

            if (rh.collider.gameObject.tag == "PlayerParent" || rh.collider.gameObject.tag == "CompanionParent")
            {
                // Damage lands on every 15th frame: 5 fixed damage with a camera shake and no
                // knockback. At 60 fps that is 4 ticks a second, so the rate depends on frame
                // rate.
                if (Time.frameCount % 15 == 0)
                {
                    //0.5秒間シェイク
                    iTween.ShakePosition(cameraObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));

                    int newDamage = rh.collider.GetComponent<Character>().chrParam.SetForceDamage(5);
                    rh.collider.GetComponent<Character>().Damage(newDamage, Vector3.zero, Vector3.zero, 0);
                }
            }



        }
        else
        {
            lr.SetPosition(1, new Vector3(transform.position.x, height, transform.position.z) + transform.forward * 50);//レーザーの終点をRayの送る距離に設定
            impactObj.transform.position = new Vector3(transform.position.x, height, transform.position.z) + transform.forward * 50;
        }
    }
}
