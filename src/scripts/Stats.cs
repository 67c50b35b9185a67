/*
 * Global counters for checkpoints reached, snake bites and won duels, reachable after Awake.
 */
using UnityEngine;

public class Stats : MonoBehaviour {
    public static Stats manager;

    public int checkpointsReached;
    public int snakeBites;
    public int wonDuels;

    void Awake() {
        manager = this;
    }
}
