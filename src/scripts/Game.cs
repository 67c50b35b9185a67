using UnityEngine;

public class Game : MonoBehaviour {
    public static Game manager;

    public bool isBloodEnable = true;

    void Awake() {
        manager = this;
    }

    //o presente do banco fica disponível quando chega a hora salva
    public bool isGiftAvailable() {
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= PlayerPrefs.GetInt("giftTime");
    }
}
