/*
 * Asset holding application and display settings; Initialize applies a fixed quality level and the
 * configured resolution and fullscreen mode.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "GameConfig", menuName = "Game/Config")]
public class GameConfig : ScriptableObject
{
    [SerializeField]
    public ApplicationConfig application;

    [SerializeField]
    public GameSettings game;


    public void Initialize()
    {
        // Indexes the project's quality list from zero, so this picks its sixth entry.
        QualitySettings.SetQualityLevel(5);
        
        Screen.SetResolution(game.width, game.height, game.fullScreen);
    }

    [Serializable]
    public class ApplicationConfig
    {
        public string version = "1.0";

        public int targetFrameRate = 60;
    }

    [Serializable]
    public sealed class GameSettings
    {
        public int width;
        public int height;
        public bool fullScreen;
    }


    void OnDisable()
    {

    }

    public void LoadData()
    {
    }

}
