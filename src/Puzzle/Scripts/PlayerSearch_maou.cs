/*
 * Fires Slash1 on MaouScript when the Player or a companion clone stays in this trigger, but only
 * while atkKbn is 0, backFlg is off and the animator is in Idle or Walk.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSearch_maou : MonoBehaviour
{
    public MaouScript pc;

    void Start ()
    {
    }
	
	void Update ()
    {

	}

    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.name == "Player" || c.gameObject.name == "Companion(Clone)")
        {
            if (pc.atkKbn == 0 && pc.GetAnim() != null && !pc.chrParam.backFlg)
            {
                AnimatorStateInfo info = pc.GetAnim().GetCurrentAnimatorStateInfo(0);

                if (
                    info.fullPathHash == Animator.StringToHash("Base Layer.Idle") ||
                    info.fullPathHash == Animator.StringToHash("Base Layer.Walk")
                    )
                {
                    pc.GetAnim().SetTrigger("Slash1");

                    // atkKbn 1 stops this from firing again on each physics step.
                    pc.atkKbn = 1;
                }
            }

            // A reset during backFlg lets a swing start once backFlg turns off.
            if (pc.chrParam.backFlg)
            {
                pc.atkKbn = 0;
            }
        }
    }
}
