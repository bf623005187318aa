/*
 * Copies the inspector debug flag into the shared Game setting on start, then loads the named
 * scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class Boot : MonoBehaviour
{
    public string sceneName;

    public bool debugMode;

    void Start()
    {
        Game.debugMode = debugMode;

        LoadScene(sceneName);
    }

    public void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
    }
}
