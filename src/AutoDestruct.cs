/*
 * Destroys its own GameObject destroyTimeSecs seconds after Start begins.
 */
using UnityEngine;
using System.Collections;

public class AutoDestruct : MonoBehaviour {
    public float destroyTimeSecs = 10.0f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(destroyTimeSecs);
        Destroy(gameObject);
    }
}
