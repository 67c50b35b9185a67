/*
 * Holds player state behind a static reference set in Awake; the SetLife coroutine shows the first
 * lives icons and hides the rest, so 2 lives with 3 icons hides only the third.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour {
    public static Character controller;

    public int shots;
    public int steps;
    public int chosenChar;
    public int lifeCount;
    public bool isInside;
    public bool hadHorse;
    public Vector3 currentPlayerTile;

    public GameObject[] lifeIcons;

    void Awake() {
        controller = this;
    }

    public IEnumerator SetLife(int lives) {
        for (int i = 0; i < lifeIcons.Length; i++)
        {
            lifeIcons[i].SetActive(i < lives);
        }
        yield break;
    }
}
