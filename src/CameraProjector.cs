/*
 * Sets the child ModelCamera's orthographic size from DefNum and the integer height-to-width ratio
 * of the screen.
 */
using UnityEngine;

public class CameraProjector : MonoBehaviour {

    public float DefNum = 20;

    void Start()
    {
        gameObject.transform.Find("ModelCamera").GetComponent<Camera>().orthographicSize = DefNum - (Screen.height / Screen.width - 1) * (DefNum / 5);
    }
}
