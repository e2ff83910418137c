/*
 * Sends this button's decide type to the MenuControllerScript on the object tagged
 * "MenuController".
 */
using UnityEngine;

public class DecideButtonScript : MonoBehaviour
{
    [HideInInspector]
    public int type;

    public void OnClick()
    {

        GameObject obj = GameObject.FindGameObjectWithTag("MenuController");

        obj.GetComponent<MenuControllerScript>().decide(type);

    }

}
