/*
 * Keeps event counters in saved preferences, adding one under the given key; a key never saved
 * counts from zero.
 */
using UnityEngine;

public class Events {
    public static string wonDuels = "wonDuels";

    public static void Increment(string id) {
        PlayerPrefs.SetInt(id, PlayerPrefs.GetInt(id) + 1);
    }
}
