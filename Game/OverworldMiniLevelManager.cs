/*
 * Sets up the mini-level select screen. It initialises every OverworldMiniLevelSelector in name
 * order, picks the starting selection and wires UIInputManager's back, direction and submit
 * events. Each direction press replaces CurrentlySelected with the selector that the current one
 * returns, then broadcasts MiniLevelHighlighted, which the camera follows. Initialised and OnInit
 * let components that start before or after this one wait until setup is done.
 */
using DaltaFen.Helper;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class OverworldMiniLevelManager : MonoBehaviour
{
    #region Public Fields

    public readonly EventBroadcaster MiniLevelHighlighted = new EventBroadcaster();
    public readonly EventBroadcaster OnInit = new EventBroadcaster();

    #endregion

    #region Public Properties

    public OverworldMiniLevelSelector CurrentlySelected { get; private set; }
    public bool Initialised { get; private set; }

    #endregion

    #region Private Methods

    private void Start()
    {
        if (!SaveSystem.Instance.Loaded)
        {
            SaveSystem.Instance.Load();
        }

        var levels = FindObjectsOfType<OverworldMiniLevelSelector>();

        // Name order makes the fallback choice the first unlocked selector by name. When a last
        // mini-level index is stored, only the selector with that index is chosen, locked or not,
        // and if none matches nothing is selected.
        foreach (var level in levels.OrderBy(l => l.gameObject.name))
        {
            level.Init();

            if (PersistantSceneData.Instance.LastMiniLevelIndex != null)
            {
                if (level.MiniLevelIndex == PersistantSceneData.Instance.LastMiniLevelIndex.Value)
                {
                    CurrentlySelected = level;
                    CurrentlySelected.SetSelected(true);
                }
            }
            else if (level.Unlocked && CurrentlySelected == null)
            {
                CurrentlySelected = level;
                CurrentlySelected.SetSelected(true);
            }
        }

        UIInputManager uIInputManager = GetComponent<UIInputManager>();

        uIInputManager.BackPressed.AddListener(() =>
        {
            SceneUtilities.LoadNewScene(0f, 0.5f, "Overworld", true);
        });

        // With no selection, the direction and submit listeners are never added, so only Back
        // works.
        if (CurrentlySelected != null)
        {
            uIInputManager.DirectionPressed.AddListener((data) =>
            {
                switch ((UnityEngine.EventSystems.MoveDirection)data)
                {
                    case UnityEngine.EventSystems.MoveDirection.Up:
                        CurrentlySelected = CurrentlySelected.SelectUp();
                        break;
                    case UnityEngine.EventSystems.MoveDirection.Down:
                        CurrentlySelected = CurrentlySelected.SelectDown();
                        break;
                    case UnityEngine.EventSystems.MoveDirection.Left:
                        CurrentlySelected = CurrentlySelected.SelectLeft();
                        break;
                    case UnityEngine.EventSystems.MoveDirection.Right:
                        CurrentlySelected = CurrentlySelected.SelectRight();
                        break;
                }

                // Broadcast on every press, even when the selector returned itself because it has
                // no unlocked neighbour in that direction.
                MiniLevelHighlighted.Broadcast(null);
            });

            uIInputManager.SubmitPressed.AddListener(() =>
            {
                UnloadUnsuedWorldAssetBundles(CurrentlySelected.gameObject.name);

                PersistantSceneData.Instance.EnableTimeTrial(CurrentlySelected.LevelData.TimeTrialUnlocked);
                // The scene name is the object name plus " Mini Level", the same string the
                // selector uses to look up its save index.
                LoadingScreenTransition.LoadSceneTransition(CurrentlySelected.gameObject.name + " Mini Level");
            });
        }

        Initialised = true;
        OnInit.Broadcast(null);
    }

    private void UnloadUnsuedWorldAssetBundles(string levelName)
    {
    }

    #endregion
}
