/*
 * Builds and drives the overworld level map. Init puts a selector prefab at every serialized
 * position of the three worlds, links each one to its neighbours and save data, and then hides all
 * of them. ActivateWorldLevels shows one world and selects its saved level. The Select* methods
 * then move through the selector's own neighbour links, keep currentlySelected in step and step
 * that world's putties forward or back. While the mode popup is open, left and right toggle the
 * play mode and up and down are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Helper;
using UnityEngine;

public class OverworldLevelManager : MonoBehaviour
{
    [SerializeField]
    private Transform[] world1Levels;
    [SerializeField]
    private Transform[] world2Levels;
    [SerializeField]
    private Transform[] world3Levels;

    [SerializeField]
    private GameObject levelSelectorPrefab;

    private OverworldLevelSelector currentlySelected;
	public OverworldLevelSelector CurrentlySelected
	{
		get
		{
			return currentlySelected;
		}
	}
    public bool LevelModeSelecterOpened
    {
        get;
        private set;
    }

    private OverworldPuttyController world1Putties;
    private OverworldPuttyController world2Putties;
    private OverworldPuttyController world3Putties;

    private World activeWorld;

    /// <summary>
    /// The putty controllers are stored before building so that MovePutties can use them. All three
    /// worlds are built up front and left inactive until ActivateWorldLevels runs.
    /// </summary>
    public void Init(OverworldPuttyController world1Putties, OverworldPuttyController world2Putties, OverworldPuttyController world3Putties)
    {
        this.world1Putties = world1Putties;
        this.world2Putties = world2Putties;
        this.world3Putties = world3Putties;

        BuildLevels(world1Levels, World.World1);
        BuildLevels(world2Levels, World.World2);
        BuildLevels(world3Levels, World.World3);

        DeactivateAllLevels();
    }

    /// <summary>
    /// The unselect is immediate, so it sets the alphas and animator flags directly instead of
    /// starting a coroutine on the objects that were just deactivated.
    /// </summary>
    public void DeactivateAllLevels()
    {
        DeactivateLevels(world1Levels.Concat(world2Levels).Concat(world3Levels));
        if (currentlySelected != null)
        {
            currentlySelected.UnSelect(true);
            currentlySelected = null;
        }
    }

    /// <summary>
    /// Only the chosen world's levels are activated, and the other worlds keep their current state.
    /// The saved index picks the first selection; an index outside the array leaves
    /// currentlySelected unchanged.
    /// </summary>
    public void ActivateWorldLevels(World world)
    {
        activeWorld = world;
        if (activeWorld == World.World1)
        {
            ActivateLevels(world1Levels, SaveSystem.Instance.CurrentWorld1LevelIndex);
        }
        else if (activeWorld == World.World2)
        {
            ActivateLevels(world2Levels, SaveSystem.Instance.CurrentWorld2LevelIndex);
        }
        else
        {
            ActivateLevels(world3Levels, SaveSystem.Instance.CurrentWorld3LevelIndex);
        }
    }

    /// <summary>
    /// The direction depends only on whether the new selection is the old one's Next link. Any
    /// other move, including up or down to a neighbour that is not Next, counts as a step back.
    /// </summary>
    public void MovePutties(OverworldLevelSelector oldSelection, OverworldLevelSelector newSelection)
    {
        bool movingNext = newSelection == oldSelection.Next;
        if(activeWorld == World.World1)
        {
            if(movingNext)
            {
                world1Putties.MoveNext();
            }
            else
            {
                world1Putties.MovePrev();
            }
        }
        else if(activeWorld == World.World2)
        {
            if(movingNext)
            {
                world2Putties.MoveNext();
            }
            else
            {
                world2Putties.MovePrev();
            }
        }
        else if(activeWorld == World.World3)
        {
            if(movingNext)
            {
                world3Putties.MoveNext();
            }
            else
            {
                world3Putties.MovePrev();
            }
        }
    }

    public void SelectRight()
    {
        // With the mode popup open, both left and right call NextMode, which flips between the two
        // modes, so either key toggles the mode.
        if(LevelModeSelecterOpened)
        {
            currentlySelected.NextMode();
            return;
        }

        // The selector's SelectRight does the visual hand-off. It returns false when there is no
        // unlocked neighbour in that direction, and then nothing changes here.
        if(currentlySelected != null && currentlySelected.SelectRight())
        {
            OverworldLevelSelector old = currentlySelected;
            currentlySelected = currentlySelected.Right;
            MovePutties(old, currentlySelected);
        }
    }

    public void SelectLeft()
    {
        if (LevelModeSelecterOpened)
        {
            currentlySelected.NextMode();
            return;
        }

        if (currentlySelected != null && currentlySelected.SelectLeft())
        {
            OverworldLevelSelector old = currentlySelected;
            currentlySelected = currentlySelected.Left;
            MovePutties(old, currentlySelected);
        }
    }

    public void SelectUp()
    {
        if(LevelModeSelecterOpened)
        {
            return;
        }

        if (currentlySelected != null && currentlySelected.SelectUp())
        {
            OverworldLevelSelector old = currentlySelected;
            currentlySelected = currentlySelected.Up;
            MovePutties(old, currentlySelected);
        }
    }

    public void SelectDown()
    {
        if (LevelModeSelecterOpened)
        {
            return;
        }

        if (currentlySelected != null && currentlySelected.SelectDown())
        {
            OverworldLevelSelector old = currentlySelected;
            currentlySelected = currentlySelected.Down;
            MovePutties(old, currentlySelected);
        }
    }

    /// <summary>
    /// A current selection is required, because it is faded out before the new one is looked up.
    /// GetLevel throws for an index outside that world's array.
    /// </summary>
    public void SelectLevel(int index, World world)
    {
        currentlySelected.UnSelect(false);
        currentlySelected = GetLevel(index, world);
        currentlySelected.SetSelected();
    }

    public void SelectLevel()
    {
        LevelModeSelecterOpened = true;
        currentlySelected.SelectLevel();
    }

    public void BackLevel()
    {
        LevelModeSelecterOpened = false;
        currentlySelected.Back();
    }

    public void TriggerMedalCollectedAnimation(int levelIndex, World world)
    {
        GetLevel(levelIndex, world).TriggerMedalCollectedAnimation();
    }

    public OverworldLevelSelector GetLevel(int index, World world)
    {
        if(world == World.World1)
        {
            return world1Levels[index].GetComponentInChildren<OverworldLevelSelector>();
        }
        else if(world == World.World2)
        {
            return world2Levels[index].GetComponentInChildren<OverworldLevelSelector>();
        }
        else
        {
            return world3Levels[index].GetComponentInChildren<OverworldLevelSelector>();
        }
    }

    /// <summary>
    /// Maps a flat index across the worlds: below 10 is world 1, 10 to 17 is world 2 offset by 10,
    /// and 18 and up is world 3 offset by 18. For example, 12 gives world2Levels[2] and 20 gives
    /// world3Levels[2].
    /// </summary>
    public OverworldLevelSelector GetLevel(int index)
    {
        if(index < 10)
        {
            return world1Levels[index].GetComponentInChildren<OverworldLevelSelector>();
        }
        else if(index < 18)
        {
            return world2Levels[index - 10].GetComponentInChildren<OverworldLevelSelector>();
        }
        else
        {
            return world3Levels[index - 18].GetComponentInChildren<OverworldLevelSelector>();
        }
    }

    private void ActivateLevels(Transform[] levels, int initialSelected)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].gameObject.SetActive(true);
            if(i == initialSelected)
            {
                currentlySelected = levels[i].GetComponentInChildren<OverworldLevelSelector>();
                currentlySelected.SetSelected();
            }
        }
    }

    private void DeactivateLevels(IEnumerable<Transform> levels)
    {
        foreach(Transform level in levels)
        {
            level.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Instantiation and Init run in two separate passes. Init links each selector to its previous
    /// and next entries in selectors, so all of them must exist before any Init runs.
    /// </summary>
    private void BuildLevels(Transform[] positions, World world)
    {
        OverworldLevelSelector[] selectors = new OverworldLevelSelector[positions.Length];

        TimeTrialTimes times = Resources.Load<TimeTrialTimes>("timetrial");
        for(int i = 0; i < positions.Length; i++)
        {
            GameObject level = PrefabHelper.Instantiate(levelSelectorPrefab, positions[i].gameObject);
            selectors[i] = level.GetComponent<OverworldLevelSelector>();
        }

        for(int i = 0; i < selectors.Length; i++)
        {
            OverworldLevelSelector current = selectors[i];
            // The position's GameObject name is used as the level name for the save system and
            // later for loading the scene.
            string name = positions[i].gameObject.name;

            // Puttopolis takes selectors[i-1] as its previous link and has no next link, so it
            // must not be the first position. It is unlocked by the completion of a fixed save
            // index for each world, and it shows no collectables or medal.
            if(name == "Puttopolis")
            {
                bool complete;
                if(world == World.World1)
                {
                    complete = SaveSystem.Instance.LevelComplete(9);
                }
                else if(world == World.World2)
                {
                    complete = SaveSystem.Instance.LevelComplete(17);
                }
                else
                {
                    complete = SaveSystem.Instance.LevelComplete(27);
                }

                current.Init(name, true, complete, false, world, OverworldLevelSelector.FogType.None, TimeTrialTimes.TimeTrialMedal.None, selectors[i-1], null);
            }
            else
            {
                // Every other position passes selectors[i+1] as its next link, so the last
                // position in each array must be Puttopolis or this throws.
                int levelIndex = SaveSystem.Instance.GetLevelIndex(name);
                bool isLastCompletedLevel = SaveSystem.Instance.LevelUnlocked(levelIndex) && PersistantSceneData.Instance.LastLevelFullyComplete && PersistantSceneData.Instance.LastLevelIndex == levelIndex - 1 && SaveSystem.Instance.CompleteLevelIndex == levelIndex;

                OverworldLevelSelector.FogType fogType = isLastCompletedLevel ? OverworldLevelSelector.FogType.Fading : OverworldLevelSelector.FogType.Fog;

                if (name == "1.10")
                {
                    fogType = OverworldLevelSelector.FogType.None;
                }

                // A level normally needs all three secrets. The world finales "1.10", "2.8" and "3.10" need only one.
                bool hasSecrets = SaveSystem.Instance.GetLevelSecretsCollected(levelIndex) >= 3;

                if(name == "2.8" || name == "1.10" || name == "3.10")
                {
                    hasSecrets = SaveSystem.Instance.GetLevelSecretsCollected(levelIndex) >= 1;
                }

                // The complete argument carries hasSecrets, so a level shows as complete once it
                // meets its secret threshold. The medal comes from the level's saved time-trial
                // time.
                current.Init(name, hasSecrets, SaveSystem.Instance.LevelUnlocked(levelIndex), true, world, fogType, times.GetMedal(levelIndex, SaveSystem.Instance.GetLevelTimeTrialTime(levelIndex)), i > 0 ? selectors[i-1] : null, selectors[i+1]);
            }
        }
    }
}
