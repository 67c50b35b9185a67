/*
 * Shared constants: a checkpoint save key, a save multiplier and a dark UI colour.
 */
using UnityEngine;

public class Parameters {
    public const string checkpointLevel = "Cpt";
    public const int checkpointSaveMultiplier = 7;
    public static Color darkUI = new Color32(58, 42, 33, 255);
}
