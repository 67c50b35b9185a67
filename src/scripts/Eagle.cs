/*
 * Drives an object along local x from minus to plus Level.defaultDistance, one step of speed times
 * frame time per frame, keeping y and z, enabled before the flight and disabled after.
 */
using UnityEngine;
using System.Collections;

public class Eagle : MonoBehaviour {
    public static Eagle controller;

    public float speed = 10f;

    void Awake() {
        controller = this;
    }

    //atravessa a tela uma vez e some
    public IEnumerator Fly() {
        gameObject.SetActive(true);

        // At speed 10 and a 0.02 second frame, x advances 0.2 per frame.
        for (float x = -Level.defaultDistance; x < Level.defaultDistance; x += speed * Time.deltaTime)
        {
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
