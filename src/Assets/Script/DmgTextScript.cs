/*
 * Keeps a UI text over a world target, rising over time; once the target is gone it drifts upward
 * in screen space.
 */
using UnityEngine;
using UnityEngine.UI;

public class DmgTextScript : MonoBehaviour
{
    [System.NonSerialized]
    private RectTransform rectTransform;

    [System.NonSerialized]
    public Transform target;

    /// <summary>
    /// Offset that grows by 5 per second of scaled time.
    /// </summary>
    float v;

    // Use this for initialization
    void Start ()
    {
        rectTransform = GetComponent<RectTransform>();

        if (target != null)
        {
            // Sets the starting screen position at once, so the text does not show at its prefab
            // position for one frame.
            rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, new Vector3(target.position.x, target.position.y + v, target.position.z));
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Freezes the text while the game is paused.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (target != null)
        {
            rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, new Vector3(target.position.x, target.position.y + v, target.position.z));

        }
        else
        {
            // Adds v to y each frame while v keeps growing, so the drift speeds up.
            rectTransform.position = new Vector3(rectTransform.position.x, rectTransform.position.y + v, rectTransform.position.z);

        }

        v += 5f * Time.deltaTime;

    }

}
