/*
 * Empty component that only marks a game object as a dancer.
 */
using UnityEngine;

public class Dancer : MonoBehaviour {
}
