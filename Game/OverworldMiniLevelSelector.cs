/*
 * Represents one selectable mini-level icon. Init reads its index, save data and unlock state from
 * SaveSystem by the object's name, and shows or hides its timer collectable and medal. For
 * unlocked levels it also builds neighbour lists for each direction, in priority order. The Select
 * methods pass the selection to the first unlocked neighbour in a list and return it, so the
 * caller must keep the returned selector as the new current one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class OverworldMiniLevelSelector : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Grayscale version of level selector sprite when this level is not selected")]
    private Sprite GrayscaleVersion;

    #region Public Properties

    public int MiniLevelIndex { get; private set; }
    public SaveSystem.SaveMiniLevelData LevelData { get; private set; }
    public bool Unlocked { get; private set; }

    #endregion

    #region Private Fields

    private List<OverworldMiniLevelSelector> nextUp;
    private List<OverworldMiniLevelSelector> nextDown;
    private List<OverworldMiniLevelSelector> nextLeft;
    private List<OverworldMiniLevelSelector> nextRight;

    private Animator animator;

    #endregion

    #region Public Methods

    public void Init()
    {
        animator = GetComponent<Animator>();

        var spriteRenderer = GetComponent<SpriteRenderer>();
        MiniLevelIndex = SaveSystem.Instance.GetMiniLevelIndex(gameObject.name + " Mini Level");
        LevelData = SaveSystem.Instance.GetMiniLevelData(MiniLevelIndex);
        Unlocked = SaveSystem.Instance.MiniLevelUnlocked(MiniLevelIndex);
        var timerCollectable = transform.Find("Timer Collectable").gameObject;
        var medal = transform.Find("Medal").gameObject;
        var medalSprite = medal.GetComponent<MedalSprite>();

        // Locked levels get the grayscale sprite and no neighbour lists, so those lists stay null.
        if (!Unlocked)
        {
            timerCollectable.SetActive(false);
            medal.SetActive(false);
            spriteRenderer.sprite = GrayscaleVersion;
        }
        else
        {
            if (!LevelData.TimeTrialUnlocked)
                timerCollectable.SetActive(false);

            // The medal shows only when the recorded time earns one; a result of None hides it.
            var medalColour = TimeTrialTimes.Instance.GetMiniLevelMedal(MiniLevelIndex, LevelData.TimeTrialCompleteTime);
            if (medalColour == TimeTrialTimes.TimeTrialMedal.None)
                medal.SetActive(false);
            else
                medalSprite.SetMedal(medalColour);

            FindNeighbourButtons();
        }
    }

    public OverworldMiniLevelSelector SelectUp()
    {
        return CheckSelected(nextUp);
    }

    public OverworldMiniLevelSelector SelectDown()
    {
        return CheckSelected(nextDown);
    }

    public OverworldMiniLevelSelector SelectLeft()
    {
        return CheckSelected(nextLeft);
    }

    public OverworldMiniLevelSelector SelectRight()
    {
        return CheckSelected(nextRight);
    }

    public void SetSelected(bool selected)
    {
        animator.SetBool("selected", selected);
    }

    #endregion

    #region Private Methods

    private void FindNeighbourButtons()
    {
        // All other selectors, nearest first.
        var buttons = FindObjectsOfType<OverworldMiniLevelSelector>().Where(b => b != this).OrderBy(b => Vector2.Distance(transform.position, b.transform.position)).ToArray();

        // A button within 25 units horizontally counts as the same column, and one within 25 units
        // vertically counts as the same row.
        var sameX = buttons.Where(b => Mathf.Abs(b.transform.position.x - transform.position.x) < 25).ToArray();
        var sameY = buttons.Where(b => Mathf.Abs(b.transform.position.y - transform.position.y) < 25).ToArray();
        // Same-column buttons come first and each group is sorted by distance, so a button
        // straight above beats a nearer diagonal one. From (0,0), A at (10,100) comes before B at
        // (60,50) in nextUp.
        nextUp = sameX.Where(b => b.transform.position.y > transform.position.y).Concat(buttons.Except(sameX).Where(b => b.transform.position.y > transform.position.y)).ToList();
        nextDown = sameX.Where(b => b.transform.position.y < transform.position.y).Concat(buttons.Except(sameX).Where(b => b.transform.position.y < transform.position.y)).ToList();
        nextLeft = sameY.Where(b => b.transform.position.x < transform.position.x).Concat(buttons.Except(sameY).Where(b => b.transform.position.x < transform.position.x)).ToList();
        nextRight = sameY.Where(b => b.transform.position.x > transform.position.x).Concat(buttons.Except(sameY).Where(b => b.transform.position.x > transform.position.x)).ToList();
    }

    /// <summary>
    /// Walks the list in order and skips locked buttons, so navigation jumps over them. The
    /// selected animation flag moves to the button found. If no button is unlocked, it returns this
    /// and the selection stays where it was.
    /// </summary>
    private OverworldMiniLevelSelector CheckSelected(List<OverworldMiniLevelSelector> check)
    {
        foreach (var button in check)
        {
            if (button.Unlocked)
            {
                button.SetSelected(true);
                SetSelected(false);
                return button;
            }
        }

        return this;
    }

    #endregion
}
