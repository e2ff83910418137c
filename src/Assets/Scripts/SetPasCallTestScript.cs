/*
 * Builds a 20 by 20 grid at Start, placing one wall and one floor prefab per cell 4 units apart,
 * both turned 90 degrees about y; the cells span 0 to 76 on x and z.
 */
using UnityEngine;

public class SetPasCallTestScript : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        for (int p = 0; p < 20; p++) {
            for (int q = 0; q < 20; q++) {
                // Resources.Load runs for each of the 800 instantiations; walls sit 2 units above
                // the floors.
                GameObject wallObject = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/wall7")) as GameObject;
                wallObject.transform.position = new Vector3(p * 4f, 2f, q * 4f);
                wallObject.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                GameObject floorObject = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/floor6")) as GameObject;
                floorObject.transform.position = new Vector3(p * 4f, 0f, q * 4f);
                floorObject.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
