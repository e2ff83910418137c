/*
 * Adds nothing to MenuControllerScript; it only gives that behaviour its own component type.
 */
using UnityEngine;
using UnityEngine.UI;

public class STMenuControllerScript : MenuControllerScript {
}
