using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene by its name.
/// </summary>
public static class SceneLoader
{
    public static void LoadLevel(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
