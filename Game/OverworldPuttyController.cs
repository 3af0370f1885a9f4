/*
 * Moves a putty marker along the level paths of one world, one level at a time, with a bouncing
 * animation while it travels. SnapToLevel places it at once. MoveNext and MovePrev request moves
 * relative to the latest target, so extra presses during a move extend or reverse the trip and
 * speed it up. currentIndex is the level being walked to or stood on, and updatedTargetIndex is
 * the latest level requested.
 */
using System.Collections;
using UnityEngine;

public class OverworldPuttyController : MonoBehaviour
{
    private const float MoveSpeed = 75;

    private Coroutine moveRoutine;
    private OverworldLevelSelector currentLevel;
    private OverworldLevelManager levelManager;
    private int currentIndex;
    private World world;

    private int updatedTargetIndex;
    private Animator animator;
    private bool doubleMoveSpeed;

    #region Public Methods

    public void Init(OverworldLevelManager levelManager, World world)
    {
        this.world = world;
        this.levelManager = levelManager;
        animator = GetComponent<Animator>();
        ToggleEnabled(false);
    }

    public void ToggleEnabled(bool enabled)
    {
        // Clearing moveRoutine matters here: a leftover handle would make MoveToLevel only change
        // the target instead of starting a new move.
        StopMoveRoutine();
        gameObject.SetActive(enabled);
    }

    public void SnapToLevel(int levelIndex)
    {
        StopMoveRoutine();
        currentLevel = levelManager.GetLevel(levelIndex, world);
        transform.position = currentLevel.transform.position;
        currentIndex = levelIndex;
        updatedTargetIndex = levelIndex;
    }

    public void MoveNext()
    {
        // Counts from updatedTargetIndex, so two quick presses starting at level 2 target level 4.
        MoveToLevel(updatedTargetIndex + 1);
    }

    public void MovePrev()
    {
        MoveToLevel(updatedTargetIndex - 1);
    }

    #endregion

    #region Private Methods

    private void MoveToLevel(int levelIndex)
    {
        if (moveRoutine == null)
        {
            moveRoutine = StartCoroutine(MoveToLevelRoutine(levelIndex));
        }
        else
        {
            // While a move is running, only the target changes and later paths run in a quarter of
            // the time. The running routine notices the new target between paths.
            updatedTargetIndex = levelIndex;
            doubleMoveSpeed = true;
        }
    }

    private void StopMoveRoutine()
    {
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
        }
    }

    private IEnumerator MoveToLevelRoutine(int levelIndex)
    {
        if (levelIndex == currentIndex)
        {
            moveRoutine = null;
            yield break;
        }

        animator.SetBool("bouncing", true);
        updatedTargetIndex = levelIndex;

        var moveForward = levelIndex > currentIndex;
        while (currentIndex != levelIndex || levelIndex != updatedTargetIndex)
        {
            // If the target changed mid-trip and now equals the level just reached, the move stops
            // there; otherwise a fresh routine heads for the new target from here.
            if (levelIndex != updatedTargetIndex)
            {
                if (updatedTargetIndex == currentIndex)
                {
                    break;
                }
                moveRoutine = StartCoroutine(MoveToLevelRoutine(updatedTargetIndex));
                yield break;
            }
            MovementPath path;
            if (moveForward)
            {
                path = currentLevel.NextLevelPath;
            }
            else
            {
                // Going back reuses the previous level's forward path and follows it in reverse.
                path = currentLevel.Previous.NextLevelPath;
            }

            // The index and level advance before the path is walked, so a target change during the
            // walk is compared with the level being reached.
            currentIndex += moveForward ? 1 : -1;
            currentLevel = moveForward ? currentLevel.Next : currentLevel.Previous;
            yield return FollowPath(path, moveForward);
        }

        animator.SetBool("bouncing", false);
        moveRoutine = null;
        // The speed-up is cleared only when a trip finishes inside this routine.
        doubleMoveSpeed = false;
    }

    private IEnumerator FollowPath(MovementPath path, bool forward)
    {
        var dist = path.PathDistance;
        // Example: a 150-unit path takes 2 s, or 0.5 s once a change of target has set
        // doubleMoveSpeed.
        var moveTime = (dist / MoveSpeed) * (doubleMoveSpeed ? 0.25f : 1);
        var curTime = 0.0f;
        while (curTime < moveTime)
        {
            var amount = Mathf.InverseLerp(0, moveTime, curTime);
            if (!forward)
            {
                amount = 1 - amount;
            }

            transform.position = path.GetPosition(amount);
            curTime += Time.deltaTime;
            yield return null;
        }

        // The last frame of the loop stops short of the end, so the end point is set exactly here.
        transform.position = path.GetPosition(forward ? 1 : 0);
    }
    #endregion
}
