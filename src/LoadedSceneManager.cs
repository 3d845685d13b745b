/*
 * Keeps one level scene loaded additively by build index. It unloads the previous level first,
 * makes the new scene active and then calls an optional callback once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LoadedSceneManager : MonoSingleton<LoadedSceneManager>
{
    int loadedLevelBuildIndex = -1;      // to hold the index of any loaded level Scene

    IEnumerator LoadLevel (int levelBuildIndex, UnityAction onLoadFinished = null)
    {
        // The component stays disabled while scenes are changing.
        enabled = false;
        if (loadedLevelBuildIndex > 0) {
            yield return SceneManager.UnloadSceneAsync (loadedLevelBuildIndex);
        }
        // An index of 0 loads nothing, yet build index 0 is still made active, which returns to
        // that scene after the current level is unloaded.
        if (levelBuildIndex > 0) {
            yield return SceneManager.LoadSceneAsync (levelBuildIndex, LoadSceneMode.Additive);
        }
        SceneManager.SetActiveScene (SceneManager.GetSceneByBuildIndex (levelBuildIndex));
        loadedLevelBuildIndex = levelBuildIndex;
        enabled = true;

        if (onLoadFinished != null)
        {
            onLoadFinished(); //this invokes the method.
            onLoadFinished = null; //To make sure it gets called once
        }
    }

    public void LoadSceneLevel(int idx, UnityAction onLoadFinished = null)
	{
        StartCoroutine(LoadLevel(idx, onLoadFinished));
    }
}
