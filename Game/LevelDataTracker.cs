using UnityEngine;

/// <summary>
/// Added by GameManager to each level: writes the level's completion and its time to the gameplay
/// log. Nothing is written unless logging is active.
/// </summary>
public class LevelDataTracker : MonoBehaviour
{
    private void Start()
    {
        EndLevelSlingshotCup endCup = FindObjectOfType<EndLevelSlingshotCup>();
        if (endCup != null)
        {
            endCup.OnLevelComplete.AddListener(LogLevelComplete);
        }
    }

    private void LogLevelComplete()
    {
        if (FileLogger.LoggingActive)
        {
            FileLogger.Log("level complete", SceneUtilities.CurrentSceneName + ":" + Time.timeSinceLevelLoad);
        }
    }
}
