/*
 * Loads sceneName through GameSceneManager when LoadScene is called.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    public string sceneName;

    public void LoadScene()
    {
        GameSceneManager.LoadScene(sceneName);
    }
}
