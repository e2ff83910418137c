/*
 * Finds the object named targetName once, then each frame writes its hp/maxHp, clamped to 0..1,
 * into _Progress on this renderer's material. If the target is missing or gone, the gauge shows 0.
 * While timeScale is 0, it keeps its last value.
 */
using UnityEngine;

// HPバー（主人公の HP バー、ボスの BossHpBar の子 SwordSprite）。targetName のキャラの hp / maxHp をゲージに映す
public class HPBarScript : MonoBehaviour
{
    Character character;
    public string targetName = "Player";
    public float hSliderValue = 1.0f;

    void Start ()
    {
        var target = GameObject.Find(targetName);
        if (target != null)
        {
            character = target.GetComponent<Character>();
        }
    }

    void Update ()
    {
        if (Time.timeScale == 0) {
            return;
        }

        if (character == null) {
            // 倒されて消えたボスはゲージ0
            hSliderValue = 0;
        } else {
            // The cast comes before the division; integer division would give 0 for anything short
            // of full HP.
            hSliderValue = (float)character.chrParam.hp / character.chrParam.maxHp;
        }
        if (hSliderValue > 1.0f) {
            hSliderValue = 1.0f;
        }
        if (hSliderValue < 0) {
            hSliderValue = 0;
        }
        UpdateMaterial( gameObject.GetComponent<Renderer>().material );
    }

    private void UpdateMaterial( Material material )
    {
        material.SetFloat( "_Progress", hSliderValue );
    }
}
