/*
 * Each frame draws a beam with a LineRenderer from this object's position at height 2.5 along its
 * forward direction, ending at the first collider within 50 units, where impactObj is moved. A
 * player or companion in the beam takes forced damage of 10 and shakes the camera on every 15th
 * frame.
 */
using UnityEngine;
public class FireBeamScript : MonoBehaviour
{
	public GameObject impactObj;
	GameObject cameraObject;
	private LineRenderer lr;
	
	void Start ()
	{
		lr = GetComponent<LineRenderer>();
		cameraObject = GameObject.Find ("ParentCameraObject");
	}
	
	void Update ()
	{
		if(Time.timeScale == 0){
			return;
		}

		lr.SetPosition (0, new Vector3(transform.position.x,2.5f,transform.position.z));
	
		RaycastHit hit;
		if (Physics.Raycast (new Vector3(transform.position.x,2.5f,transform.position.z), transform.forward, out hit, 50))
		{
			lr.SetPosition (1, hit.point);
			impactObj.transform.position = hit.point;

			if (hit.collider.gameObject.tag == "PlayerParent" || hit.collider.gameObject.tag == "CompanionParent") {
				// At 60 fps this deals four hits per second.
				if(Time.frameCount % 15 == 0){
					iTween.ShakePosition (cameraObject, iTween.Hash ("x", 0.3f, "y", 0.3f
					                                                 , "time", 0.5f));
					
					int damage = hit.collider.GetComponent<Character>().chrParam.SetForceDamage(10);

					hit.collider.GetComponent<Character>().Damage(damage, Vector3.zero, Vector3.zero,0,null);
				}
			}
		}else{
			// With nothing hit, the beam end and the impact marker sit at the full 50-unit range.
			lr.SetPosition (1, new Vector3(transform.position.x,3,transform.position.z) + transform.forward * 50);
			impactObj.transform.position = new Vector3(transform.position.x,3,transform.position.z) + transform.forward * 50;
		}
	}
}
