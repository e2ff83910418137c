/*
 * OnClick starts CommonManagerScript's UpdateEventFloor coroutine on this button's own
 * MonoBehaviour.
 */
using UnityEngine;

// 評価画面(Prefabs/Menu/EvalBox)のOKボタン
// イベント8の後に出る評価画面を閉じ、イベント階層を記録して街へ戻る
public class EvalOkButtonScript : MonoBehaviour {

    public void OnClick()
    {
        StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
    }
}
