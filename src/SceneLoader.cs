/*
 * Keeps one SceneLoader across scene loads, destroying later duplicates, and loads a list of
 * scenes asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour 
{
    public static SceneLoader Instance;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }

    public void LoadScenes(string[] _scenes, bool _loadFirstSceneAdditive = false)
    {
        // _scenes must hold at least one name; the first replaces all scenes unless
        // _loadFirstSceneAdditive is true, and every later one is added.
        SceneManager.LoadSceneAsync(_scenes[0], _loadFirstSceneAdditive == false ? LoadSceneMode.Single : LoadSceneMode.Additive);
        for (int i = 1; i < _scenes.Length; i++)
        {
            SceneManager.LoadSceneAsync(_scenes[i], LoadSceneMode.Additive);
        }
    }
}
