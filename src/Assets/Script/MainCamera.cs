/*
 * Makes the camera follow the object named Player. It keeps its starting local position and adds
 * how far the target has moved since Start, in LateUpdate, so that frame's movement is already
 * applied.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {

	public GameObject objTarget;

//	メンバ変数
	private Vector3		offset;
	private Vector3		initPos;

	// Use this for initialization
	void Start () {
//		ゲーム開始時のカメラの位置を計算しておき、後はその位置からずらさないことで移動したように見せる
		offset = this.transform.localPosition;

        GameObject target = GameObject.Find("Player");
        if (target != null)
        {
            objTarget = target;
            initPos = objTarget.transform.localPosition;
        }

	}
	
	// Update is called once per frame
	void LateUpdate () {
		updatePostion();
	}

	private void updatePostion()
	{
		Vector3 currentPos = objTarget.transform.localPosition;

		this.transform.localPosition = offset + (currentPos - initPos) ;
	}
}
