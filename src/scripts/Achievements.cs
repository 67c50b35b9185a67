/*
 * Reports achievement progress to the platform's social service, discarding the success result.
 */
using UnityEngine;

public class Achievements {
    public static void Unlock(string id, string name, int progress) {
        Social.ReportProgress(id, progress, success => { });
    }
}
