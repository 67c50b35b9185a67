/*
 * Global handle, set in Awake, to the station window and to the cops banner that ShowCopsBanner
 * turns on.
 */
using UnityEngine;

public class MainUI : MonoBehaviour {
    public static MainUI manager;

    public GameObject windowStation;
    public GameObject copsBanner;

    void Awake() {
        manager = this;
    }

    public void ShowCopsBanner() {
        copsBanner.SetActive(true);
    }
}
