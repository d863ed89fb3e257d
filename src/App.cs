/*
 * Exposes shared static settings and game references, loading the sibling Settings component at
 * start and saving it when the application quits.
 */
using UnityEngine;

public class App : MonoBehaviour{
    public static Settings settings;
    public static Game game;
    void Start() {
        settings = GetComponent<Settings>();
        settings.Load();
    }
    
    void Update() {
        
    }

    private void OnApplicationQuit() {
        settings.Save();
    }
}
