/*
 * Empty component that only marks a game object as a civilian.
 */
using UnityEngine;

public class Civilian : MonoBehaviour {
}
