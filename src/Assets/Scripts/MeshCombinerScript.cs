/*
 * Empty component marked to run in edit mode; it adds no behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshCombinerScript : MonoBehaviour {
}
