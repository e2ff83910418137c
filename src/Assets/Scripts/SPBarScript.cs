/*
 * Drives a bar shader by writing the target character's SP ratio, capped at 1, into the material's
 * _Progress float on every unpaused frame; the target is looked up by name once at Start.
 */
using UnityEngine;

public class SPBarScript : MonoBehaviour
{
    Character character;
    public string targetName = "Player";
    public float hSliderValue = 1.0f;

    // Use this for initialization
    void Start () 
    {
        var target = GameObject.Find(targetName);
        character = target.GetComponent<Character>();
    }

    // Update is called once per frame
    void Update () 
    {

        if (Time.timeScale == 0) {
            return;
        }

        // For example, sp 30 of maxSp 60 gives 0.5.
        hSliderValue = (float)character.chrParam.sp / (float)character.chrParam.maxSp;
        if (hSliderValue > 1.0f) {
            hSliderValue = 1.0f;
        }
        UpdateMaterial( gameObject. GetComponent< Renderer>().material );

    }

    private void UpdateMaterial( Material material )
    {
        material.SetFloat( "_Progress", hSliderValue );
    }
}
