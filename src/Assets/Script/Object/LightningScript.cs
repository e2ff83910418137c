/*
 * Every frame, points the local Z axis at endPos and sets the Z scale to the starting Z scale
 * times the distance; for example, a base of 1 and a distance of 4 give a scale of 4.
 */
using UnityEngine;

// 雷の連鎖エフェクト（Hit_thunder6）。自分の位置から endPos まで稲妻を伸ばす。ダメージは Hit 側で与える
public class LightningScript : MonoBehaviour
{
    public Vector3 endPos;

    private Vector3 baseScale;

    void Start()
    {
        baseScale = transform.localScale;
        Stretch();
    }

    void Update()
    {
        Stretch();
    }

    // endPos の方を向き、その距離まで奥行きを伸ばす
    void Stretch()
    {
        float dis = Vector3.Distance(transform.position, endPos);
        if (dis <= 0) return;
        transform.LookAt(endPos);
        transform.localScale = new Vector3(baseScale.x, baseScale.y, baseScale.z * dis);
    }
}
