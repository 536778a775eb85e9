/*
 * Loads the scene named by levelName, replacing the current scene, when LoadLevel is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnButtonLoadScene : MonoBehaviour
{
    public string levelName = "sample text";

    public void LoadLevel()
    {
        SceneManager.LoadScene(levelName);
    }

}
