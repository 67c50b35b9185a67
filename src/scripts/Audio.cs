/*
 * Keeps the most recently awakened instance as a global player that starts or stops the first
 * AudioSource whose name matches the given string.
 */
using UnityEngine;

public class Audio : MonoBehaviour {
    public static Audio manager;

    public AudioSource[] sounds;

    void Awake() {
        manager = this;
    }

    public void Play(string sound) {
        System.Array.Find(sounds, source => source.name == sound).Play();
    }

    public void Stop(string sound) {
        System.Array.Find(sounds, source => source.name == sound).Stop();
    }
}
