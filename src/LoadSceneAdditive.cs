/*
 * On Awake, adds every listed scene to those already loaded and then makes the first listed scene
 * active; an empty list does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneAdditive : MonoBehaviour 
{
    public string[] Scenes;

    void Awake()
    {
        StartCoroutine(LoadScenes());
    }

    private IEnumerator LoadScenes()
    {
        if(Scenes.Length > 0)
        {
            SceneManager.LoadScene(Scenes[0], LoadSceneMode.Additive);
            for (int i = 1; i < Scenes.Length; i++)
            {
                SceneManager.LoadScene(Scenes[i], LoadSceneMode.Additive);
            }
            // LoadScene finishes in the next frame, so one frame is waited before the first scene
            // can be found and made active.
            yield return null;
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Scenes[0]));
        }
    }
}
