/*
 * Persists audio and display preferences as JSON in the persistent data folder, with App calling
 * Load at start and Save on quit.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Settings:MonoBehaviour {
    public float MasterVolume = 1;
    public float MusicVolume = 1;
    public float SFXVolume = 1;
    public int VSyncCount;
    public bool Fullscreen = true;

    [Header("references")] public AudioMixerGroup[] sound;
    public float[] soundValues;
    
    void Start() {
        // Sized to match sound so each index pairs a mixer group with the value read from its
        // mixer's exposed Volume parameter.
        soundValues = new float[sound.Length];
        for (int i = 0; i < sound.Length; i++) {
            soundValues[i] = 0;
            sound[i].audioMixer.GetFloat("Volume",out soundValues[i]);
        }
    }

    [ContextMenu("Save")]
    public void Save() {
        Debug.Log(Application.persistentDataPath);
        // JsonUtility writes this component's public and serialized fields, replacing the whole
        // file on each save.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/settings.json", JsonUtility.ToJson(this));
    }
    [ContextMenu("Load")]
    public void Load() {
        // Without a saved file the inspector values stay as they are.
        if (!System.IO.File.Exists(Application.persistentDataPath + "/settings.json")) return;
        // The mixer group array is set aside and restored after the overwrite, so scene references
        // survive whatever the file holds.
        var groups = sound;
        JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(Application.persistentDataPath + "/settings.json"),this);
        sound = groups;
    }
}
