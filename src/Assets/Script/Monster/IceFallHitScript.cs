/*
 * A trigger area that damages each target with targetTag, or companions when aimed at players. A
 * target is hit at most once until the hit list clears, which happens every 30th frame while
 * unpaused. Hitting the player side shakes the camera; a hit may also freeze the target and remove
 * this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceFallHitScript : MonoBehaviour {

    // 魔法を発射したプレイヤーを保持
    public GameObject parentObject;

    private GameObject cameraObject;

    public string targetTag = "EnemyParent";

    // 当たった敵リスト
    private List<int> hitList = new List<int>();

    // Use this for initialization
    void Start () {
        cameraObject = GameObject.Find("ParentCameraObject");
    }
	
	// Update is called once per frame
	void Update () {

        if (Time.timeScale == 0) return;

        if (Time.frameCount % 30 == 0)
        {
            // Clearing the list lets a target still inside the area be hit again, about once per
            // 30 frames.
            hitList.Clear();
        }
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        // An area aimed at players also hits companions.
        if (c.gameObject.tag == targetTag || (targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent"))
        {
            if (isAlreadyHit(c.gameObject.GetInstanceID()) == false)
            {
                var hitPos = c.ClosestPointOnBounds(this.transform.position);

                // リストに敵IDを保存
                hitList.Add(c.gameObject.GetInstanceID());

                // ダメージ計算
                int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 1.0f);

                c.gameObject.GetComponent<Character>().Damage(damage, Vector3.zero, hitPos, 0, null);
                if (targetTag == "PlayerParent")
                {
                    iTween.ShakePosition(cameraObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
                }

                //凍結
                if (UnityEngine.Random.Range(0, 10) < 6)
                {
                    var eff = Instantiate(Resources.Load("Prefabs/Effect/FreezeEffect") as GameObject);
                    eff.transform.position = new Vector3(c.gameObject.transform.position.x, c.gameObject.transform.position.y + 5.0f, c.gameObject.transform.position.z);
                    eff.transform.SetParent(c.gameObject.transform);
                    Destroy(eff, 2.5f);

                    // Unity destroys the object at the end of the frame, so the freeze on the next
                    // line is still applied.
                    Destroy(this.gameObject);
                    c.gameObject.GetComponent<Character>().SetStatusAilment(Character.StatusAilment.Freeze, 2.5f);
                }
            }
        }
    }

    private bool isAlreadyHit(int id)
    {
        return hitList.Contains(id);
    }
}
