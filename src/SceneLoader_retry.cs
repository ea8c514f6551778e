using UnityEngine;
//import Unity engine library
using UnityEngine.SceneManagement;
//import scene management library of Unity

public class SceneLoader_retry : MonoBehaviour
{
    /// <summary>
    /// Reloads the level scene, starting scores and health fresh.
    /// </summary>
    public void LoadScene()
    { 
        SceneManager.LoadScene("SampleScene");
    }
}
