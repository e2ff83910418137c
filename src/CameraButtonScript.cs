/*
 * Toggles between the normal camera with its UI and a character-view camera that spins slowly on
 * its own until the user drags. OnClick swaps which objects are active. Update rotates the
 * character camera by touch drag or by auto-spin. OnDisable restores the normal view. All objects
 * are looked up once in Start, so they must exist by then.
 */
using UnityEngine;
using System.Linq;

public class CameraButtonScript : MonoBehaviour {

	private bool cameraFlg;

	private GameObject mainCameraObject;//通常カメラ
	private GameObject chrCameraObject;//キャラ用カメラ
	private GameObject uiObject;//通常UI用
	private GameObject hpObject;//HPバー用
	private GameObject cmpHpObject;//比較用HPバー用

	private Vector2 firstPosition;
	private Vector2 pos;
	private bool rotationFlg = true;
	// Use this for initialization
	void Start () {
		mainCameraObject = GameObject.Find ("ParentCameraObject");
		chrCameraObject = GameObject.Find ("CameraController");
		chrCameraObject.SetActive (false);
		uiObject = GameObject.Find("Canvas").transform.FindChild ("MainPanel").gameObject;
		hpObject = GameObject.Find ("RB_PREFAB_VSPLIT_with_camera");
		cmpHpObject = GameObject.Find ("CmpInfObj(Clone)");
	}
	
	// Update is called once per frame
	void Update () {
		// Only touches that have not ended or been cancelled are counted, so a lifted finger stops
		// the drag.
		int count = Input.touches.Count(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
		// A touch that starts on an event button is left to that button and does not rotate the
		// view.
		if (count > 0 && !CommonManagerScript.Instance.IsEventButton (Input.touches [0].position)) {
			// Any drag stops the auto-spin until OnClick or OnDisable turns it back on.
			rotationFlg = false;
			if (Input.touches [0].phase == TouchPhase.Began) {
				firstPosition = Input.touches [0].position;
			} else {
				// Each frame uses the delta since the previous frame, and half the x delta becomes
				// yaw, so a 40-pixel move turns 20 degrees.
				pos = Input.touches [0].position - firstPosition;
				firstPosition = Input.touches [0].position;
				chrCameraObject.transform.rotation = Quaternion.Euler (chrCameraObject.transform.rotation.eulerAngles.x,
					chrCameraObject.transform.rotation.eulerAngles.y + pos.x / 2.0f,
					chrCameraObject.transform.rotation.eulerAngles.z);
			}

		}
		if (rotationFlg) {
			// The auto-spin adds 1 degree per frame, so its speed depends on the frame rate.
			chrCameraObject.transform.rotation = Quaternion.Euler (chrCameraObject.transform.rotation.eulerAngles.x,
				chrCameraObject.transform.rotation.eulerAngles.y +1,
				chrCameraObject.transform.rotation.eulerAngles.z);
		}
	}

	void OnEnable(){
	}

	/// <summary>
	/// Restores the normal view and hides the character camera, so disabling the button never
	/// leaves the UI hidden.
	/// </summary>
	void OnDisable(){
		uiObject.SetActive (true);
		hpObject.SetActive (true);
		if (cmpHpObject != null) {
			cmpHpObject.SetActive (true);
		}
		mainCameraObject.SetActive (true);
		chrCameraObject.SetActive (false);
		rotationFlg = true;

	}

	public void OnClick() {
		if (!cameraFlg) {
			chrCameraObject.SetActive (true);
			mainCameraObject.SetActive (false);
			uiObject.SetActive (false);
			hpObject.SetActive (false);
			if (cmpHpObject != null) {
				cmpHpObject.SetActive (false);
			}
			// The view starts from a zero rotation each time it is opened.
			chrCameraObject.transform.rotation = Quaternion.Euler (0, 0, 0);
			rotationFlg = true;
		} else {
			uiObject.SetActive (true);
			hpObject.SetActive (true);
			if (cmpHpObject != null) {
				cmpHpObject.SetActive (true);
			}
			mainCameraObject.SetActive (true);
			chrCameraObject.SetActive (false);

		}
		cameraFlg = !cameraFlg;
	}
}
