/*
 * Marks a game object as an animal, with a public cow flag.
 */
using UnityEngine;

public class Animal : MonoBehaviour {
    public bool cow;
}
