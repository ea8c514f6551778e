using UnityEngine;

/// <summary>
/// Shared score counters; PlayerController increments them and writes them to the UI.
/// </summary>
public class LevelManager : MonoBehaviour
//manages scores
{
    public int foodScore;
    public int playScore;
    public int chillScore;
    public int activityScore;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
