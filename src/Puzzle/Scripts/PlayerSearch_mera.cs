/*
 * Starts MeraScript's slashes and the follow-up of its SP0-4 move when the Player or a companion
 * clone stays in this trigger. Both depend on atkKbn being 0 and backFlg being off. In Idle or
 * Walk, a random slash fires and atkKbn becomes 1. In SP0-4, the touching object is handed to pc
 * and SP1-3 fires once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSearch_mera : MonoBehaviour
{
    public MeraScript pc;
    private GameObject leftWeapon;
    private GameObject rightWeapon;

    void Start ()
    {
        // Both claw paths must exist under pc's object, because .gameObject is read straight from
        // the lookup result.
        leftWeapon = pc.gameObject.transform.FindChild("ModelObject/mera/metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L/craw").gameObject;
        rightWeapon = pc.gameObject.transform.FindChild("ModelObject/mera/metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R/craw").gameObject;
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
                    // Random.Range(0, 100) gives 0 to 99, so <= 50 covers 51 values: Slash1 51% of
                    // the time and Slash2 49%.
                    if (Random.Range(0, 100) <= 50)
                    {
                        pc.GetAnim().SetTrigger("Slash1");
                    }
                    else
                    {
                        pc.GetAnim().SetTrigger("Slash2");
                    }

                    pc.atkKbn = 1;
                }
                else if (
                    info.fullPathHash == Animator.StringToHash("Base Layer.SP0-4") &&
                    !pc.sp1SuccessFlg
                    )
                {
                    // sp1SuccessFlg stops later overlap steps in SP0-4 from re-targeting or firing
                    // SP1-3 again. atkKbn is left unchanged on this path.
                    pc.sp1SuccessFlg = true;
                    pc.sp1TargetObject = c.gameObject;
                    pc.GetAnim().SetTrigger("SP1-3");
                }
            }

            if (pc.chrParam.backFlg)
            {
                pc.atkKbn = 0;
            }
        }
    }
}
