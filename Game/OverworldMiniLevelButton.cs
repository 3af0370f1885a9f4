using UnityEngine;

public class OverworldMiniLevelButton : MonoBehaviour
{
    #region Public Methods

    public void LoadMiniLevelOverworld()
    {
        // Does nothing while Init has hidden the button.
        if (gameObject.activeInHierarchy)
            SceneUtilities.LoadNewScene(0f, 0.5f, "Mini Level Overworld", true);
    }

    /// <summary>
    /// Hides the button unless at least one of global levels 0–26, those that unlock a mini level,
    /// has 3 or more secrets.
    /// </summary>
    public void Init()
    {
        bool miniLevelUnlocked = false;
        for (int i = 0; i < 27; i++)
        {
            if (SaveSystem.Instance.GetLevelSecretsCollected(i) >= 3)
            {
                miniLevelUnlocked = true;
                break;
            }
        }

        if (!miniLevelUnlocked)
            gameObject.SetActive(false);
    }

    #endregion
}
