// The game's own scene loader, missing from the first commit: loads a scene by its name.
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static void LoadLevel(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
