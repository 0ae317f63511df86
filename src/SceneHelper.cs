using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loading by build index.
/// </summary>
public static class SceneHelper
{
    public static void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    /// <summary>
    /// Starts loading in the background; the caller may hold activation back with
    /// allowSceneActivation (progress then stops at 0.9).
    /// </summary>
    public static AsyncOperation LoadSceneAsync(int index)
    {
        return SceneManager.LoadSceneAsync(index);
    }
}
