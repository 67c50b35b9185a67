public class GameEvents {
    public static event System.Action LevelCleared;

    //os inimigos do nível se limpam com este evento
    public static void ClearLevel() {
        if (LevelCleared != null)
        {
            LevelCleared();
        }
    }
}
