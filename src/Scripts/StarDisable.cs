/*
 * Deactivates the GameObject it is attached to when StarDeactive is called.
 */
using UnityEngine;

public class StarDisable : MonoBehaviour
{
    public void StarDeactive()
    {
        gameObject.SetActive(false);
    }

}
