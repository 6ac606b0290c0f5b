/*
 * Hides all children at Start, shows them again on the first frame the static unhide flag is set,
 * and then stops updating.
 */
using UnityEngine;

public class HideLife : MonoBehaviour {

    public static bool unhide = false;

    public void Start()
    {
        foreach(Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    void Update () {
        if (!unhide)
        {
            return;
        }
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
        enabled = false;
    }
}
