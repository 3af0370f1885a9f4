/*
 * Manages the overworld's choice among three worlds: the island highlight, the putty controllers
 * that mark the current level, and which world's levels are active. Init wires the level manager,
 * the island selectors and the putty controllers, clears every highlight and locks worlds 2 and 3
 * from save data. ShowWorldSelector enters selection mode: it disables levels and putties and
 * highlights a starting world. The Select methods then move currentSelection and the highlight,
 * gated by save progress. SelectWorld leaves selection mode, activating that world's levels and
 * snapping its putties to the saved level. NewWorldSelected is broadcast both on entering and on
 * leaving selection mode.
 */
using UnityEngine;

public class OverworldWorldManager : MonoBehaviour
{
    /// <summary>
    /// Fired both when the selector opens and when a world is confirmed; listeners tell the two
    /// apart with WorldSelected.
    /// </summary>
    public readonly EventBroadcaster NewWorldSelected = new EventBroadcaster();

    [SerializeField]
    private OverworldIslandSelector world1;
    [SerializeField]
    private OverworldIslandSelector world2;
    [SerializeField]
    private OverworldIslandSelector world3;

    [SerializeField]
    private OverworldPuttyController world1Putties;
    [SerializeField]
    private OverworldPuttyController world2Putties;
    [SerializeField]
    private OverworldPuttyController world3Putties;

    private OverworldLevelManager levelManager;

    /// <summary>
    /// Every branch in this class treats any value other than World1 or World2 as world 3.
    /// </summary>
    private World currentSelection;

    public bool WorldSelected { get; private set; }
    public World CurrentSelected { get { return currentSelection; } }
    public OverworldLevelSelector SelectedLevel { get { return levelManager.CurrentlySelected; } }

    public void Init()
    {
        levelManager = GetComponent<OverworldLevelManager>();
        // The level manager is initialised before the putty controllers, which receive it as a
        // parameter.
        levelManager.Init(world1Putties, world2Putties, world3Putties);
        world1.Init();
        world2.Init();
        world3.Init();
        world1Putties.Init(levelManager, World.World1);
        world2Putties.Init(levelManager, World.World2);
        world3Putties.Init(levelManager, World.World3);

        DeactivateWorldSelector();

        // This class sets Locked only here, so progress saved later does not change it until Init
        // runs again.
        world2.Locked = !SaveSystem.Instance.World2Reached;
        world3.Locked = !SaveSystem.Instance.World3Reached;
    }

    public void ShowWorldSelector(World initialWorld = World.World1)
    {
        WorldSelected = false;

        levelManager.DeactivateAllLevels();
        world1Putties.ToggleEnabled(false);
        world2Putties.ToggleEnabled(false);
        world3Putties.ToggleEnabled(false);

        currentSelection = initialWorld;

        SetSelectedWorldAnimator(initialWorld);

        NewWorldSelected.Broadcast();
    }

    /// <summary>
    /// Toggles between worlds 1 and 2. From world 1 it moves to world 2 only once world 1 is
    /// complete; from any other world it goes to world 1. For example, on world 2 either horizontal
    /// direction returns to world 1.
    /// </summary>
    public void SelectHorizontal()
    {
        if (currentSelection == World.World1 && SaveSystem.Instance.World1Complete)
        {
            SetSelected(World.World2);
        }
        else
        {
            SetSelected(World.World1);
        }
    }

    public void SelectRight()
    {
        if (currentSelection == World.World1 || currentSelection == World.World2)
        {
            SelectHorizontal();
        }
        else
        {
            // From world 3, right goes to world 2 only if world 2 has been reached; otherwise the
            // selection stays on world 3.
            if (SaveSystem.Instance.World2Reached)
            {
                SetSelected(World.World2);
            }
        }
    }

    public void SelectLeft()
    {
        if (currentSelection == World.World1 || currentSelection == World.World2)
        {
            SelectHorizontal();
        }
        else
        {
            // From world 3, left always goes to world 1, with no save check.
            SetSelected(World.World1);
        }
    }

    /// <summary>
    /// From worlds 1 or 2 this goes to world 3 if reached, else to world 2 if reached, else nothing
    /// changes. From world 3 it returns to world 2 when world 2 is reached.
    /// </summary>
    public void SelectVertical()
    {
        if (currentSelection == World.World1 || currentSelection == World.World2)
        {
            if (SaveSystem.Instance.World3Reached)
            {
                SetSelected(World.World3);
            }
            else if (SaveSystem.Instance.World2Reached)
            {
                SetSelected(World.World2);
            }
        }
        else
        {
            if (SaveSystem.Instance.World2Reached)
            {
                SetSelected(World.World2);
            }
        }
    }

    public void SelectWorld(World world)
    {
        currentSelection = world;
        SelectWorld();
    }

    /// <summary>
    /// Confirms currentSelection; the putties snap to the level index the save system holds for
    /// that world.
    /// </summary>
    public void SelectWorld()
    {
        WorldSelected = true;
        if (currentSelection == World.World1)
        {
            levelManager.ActivateWorldLevels(World.World1);
            world1Putties.ToggleEnabled(true);
            world1Putties.SnapToLevel(SaveSystem.Instance.CurrentWorld1LevelIndex);
        }
        else if (currentSelection == World.World2)
        {
            levelManager.ActivateWorldLevels(World.World2);
            world2Putties.ToggleEnabled(true);
            world2Putties.SnapToLevel(SaveSystem.Instance.CurrentWorld2LevelIndex);
        }
        else
        {
            levelManager.ActivateWorldLevels(World.World3);
            world3Putties.ToggleEnabled(true);
            world3Putties.SnapToLevel(SaveSystem.Instance.CurrentWorld3LevelIndex);
        }

        // Highlights are cleared after the levels are activated, so no island stays highlighted
        // while levels are browsed.
        DeactivateWorldSelector();
        NewWorldSelected.Broadcast();
    }

    /// <summary>
    /// Snapping first makes MoveNext start from levelIndex, whatever level the putties were showing
    /// before.
    /// </summary>
    public void TogglePuttiesMoveToNext(int levelIndex, World world)
    {
        if (world == World.World1)
        {
            world1Putties.SnapToLevel(levelIndex);
            world1Putties.MoveNext();
        }
        else if (world == World.World2)
        {
            world2Putties.SnapToLevel(levelIndex);
            world2Putties.MoveNext();
        }
        else
        {
            world3Putties.SnapToLevel(levelIndex);
            world3Putties.MoveNext();
        }
    }

    public void SnapPutties(int levelIndex, World world)
    {
        var puttie = GetWorldPuttie(world);
        puttie.SnapToLevel(levelIndex);
    }

    /// <summary>
    /// Any world other than 1 or 2 returns world 3's controller.
    /// </summary>
    public OverworldPuttyController GetWorldPuttie(World world)
    {
        if (world == World.World1)
            return world1Putties;
        else if (world == World.World2)
            return world2Putties;
        else
            return world3Putties;
    }

    private void SetSelected(World world)
    {
        currentSelection = world;
        SetSelectedWorldAnimator(world);
    }

    /// <summary>
    /// Afterwards exactly one of the three islands is marked Selected.
    /// </summary>
    private void SetSelectedWorldAnimator(World world)
    {
        if (world == World.World1)
        {
            world1.Selected = true;
            world2.Selected = false;
            world3.Selected = false;
        }
        else if(world == World.World2)
        {
            world1.Selected = false;
            world2.Selected = true;
            world3.Selected = false;
        }
        else
        {
            world3.Selected = true;
            world1.Selected = false;
            world2.Selected = false;
        }
    }

    private void DeactivateWorldSelector()
    {
        world1.Selected = false;
        world2.Selected = false;
        world3.Selected = false;
    }
}
