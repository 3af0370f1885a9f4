/*
 * Represents one level node on the overworld map. Init finds the node's child sprites, particles
 * and animators by name and links the node to the neighbours named by the parent's
 * OverworldLevelSelectorDirections. It also destroys whichever collectable, trophy, time-trial and
 * medal children do not apply. SelectOther hands the selection between nodes by fading the
 * neighbour in and this node out. Each fade is a coroutine that restarts when the node is
 * reselected, plus a global half-second fade of the level number text. SelectLevel, NextMode and
 * Back run the play-mode popup. LoadLevel stores the mode and the world of origin in shared state,
 * then loads the scene named after the level.
 */
using System.Collections;
using DaltaFen.Helper;
using UnityEngine;

public class OverworldLevelSelector : MonoBehaviour
{
    private const float SelectedTransitionTime = 0.1f;

    public enum FogType
    {
        None,
        Fog,
        Fading
    }

    [SerializeField]
    private Sprite world2SeedSprites;

    [SerializeField]
    private Sprite world3SeedSprites;

    private SpriteRenderer uncompleteLevel;
    private SpriteRenderer completeLevel;
    private SpriteRenderer highlight;

    private ParticleSystem selectedParticles;

    private bool complete;
    private bool unlocked;

    private Coroutine selectRoutine;

    private string levelName;

    private Animator collectablesAnimator;
    private Animator timetrialSelectorAnimator;
    private Animator medalAnimator;
    private Animator stopwatchAnimator;
    private Animator trophyAnimator;

    private World world;
    private bool timeTrialMode;
    private bool modesOpen;

    private TimeTrialTimes.TimeTrialMedal medal;

    private TextMesh levelText;

    private SpriteRenderer flagImage;

    public OverworldLevelSelector Up
    {
        get;
        private set;
    }
    public OverworldLevelSelector Down
    {
        get;
        private set;
    }
    public OverworldLevelSelector Left
    {
        get;
        private set;
    }
    public OverworldLevelSelector Right
    {
        get;
        private set;
    }
    public OverworldLevelSelector Next
    {
        get;
        private set;
    }
    public OverworldLevelSelector Previous
    {
        get;
        private set;
    }
    public MovementPath NextLevelPath
    {
        get;
        private set;
    }

    /// <summary>
    /// True only when the level name is a valid level index and the node's world is complete. Any
    /// other name falls through to the final block and returns false.
    /// </summary>
    private bool TimeTrialAvailable
    {
        get
        {
            if (SaveSystem.Instance.ValidLevelIndex(levelName))
            {
                if (world == World.World1)
                {
                    return SaveSystem.Instance.World1Complete;
                }
                else if (world == World.World2)
                {
                    return SaveSystem.Instance.World2Complete;
                }
                else
                {
                    return SaveSystem.Instance.World3Complete;
                }
            }
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Must run before any other member, because every renderer and animator field is assigned
    /// here. The named children "uncomplete level", "completed level", "highlight", "selected
    /// particles", "collectables", "Trophy", "Timetrial Popup" and "Medal" are looked up without
    /// null checks where they are used, so a missing one throws.
    /// </summary>
    public void Init(string levelName, bool complete, bool unlocked, bool hasCollectables, World world, FogType fogType, TimeTrialTimes.TimeTrialMedal medal, OverworldLevelSelector prev, OverworldLevelSelector next)
    {
        uncompleteLevel = transform.Find("uncomplete level").GetComponent<SpriteRenderer>();
        completeLevel = transform.Find("completed level").GetComponent<SpriteRenderer>();
        highlight = transform.Find("highlight").GetComponent<SpriteRenderer>();
        selectedParticles = transform.Find("selected particles").GetComponent<ParticleSystem>();

        // The level number text and its flag image are optional siblings. SetLevelTextOpacity
        // skips them when they are absent, and they start transparent.
        Transform levelTextTransform = transform.parent.Find("Level Number");
        if(levelTextTransform != null)
        {
            levelText = levelTextTransform.GetComponent<TextMesh>();
            flagImage = levelTextTransform.GetComponentInChildren<SpriteRenderer>();
        }
        SetLevelTextOpacity(0f);

        Transform fog = transform.parent.Find("fog");
        ParticleSystem fogParticles = (fog == null) ? null : fog.GetComponent<ParticleSystem>();

        NextLevelPath = transform.parent.transform.GetComponent<MovementPath>();
        if (NextLevelPath != null)
            NextLevelPath.enabled = false;

        // Emission is switched off while the particle system keeps playing, so a later selection
        // only has to switch emission back on.
        ToggleParticleEmission(false);
        selectedParticles.Play();

        OverworldLevelSelectorDirections dirs = transform.parent.transform.GetComponent<OverworldLevelSelectorDirections>();
        if (dirs == null)
            throw new System.InvalidOperationException("Overworld level doesn't have OverworldLevelSelectorDirections component on parent");

        // A neighbour link stays null when its Directions field is empty or holds no selector, and
        // SelectOther treats null as no move.
        if (dirs.UpSelection != null)
        {
            Up = dirs.UpSelection.GetComponentInChildren<OverworldLevelSelector>();
        }
        if (dirs.DownSelection != null)
        {
            Down = dirs.DownSelection.GetComponentInChildren<OverworldLevelSelector>();
        }
        if (dirs.LeftSelection != null)
        {
            Left = dirs.LeftSelection.GetComponentInChildren<OverworldLevelSelector>();
        }
        if (dirs.RightSelection != null)
        {
            Right = dirs.RightSelection.GetComponentInChildren<OverworldLevelSelector>();
        }

        this.complete = complete;
        this.unlocked = unlocked;
        this.levelName = levelName;
        this.world = world;

		// These three levels, the last of each world, never show collectables. They show a trophy instead.
		bool isWorldFinale = (levelName == "1.10" || levelName == "2.8" || levelName == "3.10");
        Next = next;
        Previous = prev;

        //Handle complete/incomplete levels
        if (complete)
        {
            // A complete node never shows the uncomplete sprite. The fade coroutine and UnSelect
            // also leave its alpha alone when the node is complete.
            uncompleteLevel.enabled = false;
        }

        SetSpriteAlpha(highlight, 0f);

        //Handle locked levels
        if (!unlocked)
        {
            // A locked node starts with both level sprites fully transparent.
            SetSpriteAlpha(uncompleteLevel, 0f);
            SetSpriteAlpha(completeLevel, 0f);
        }

        //Handle fog
        if (fogParticles != null)
        {
            Destroy(fogParticles.gameObject);
        }

        //Handle collectables
        if (!hasCollectables || isWorldFinale)
        {
            Destroy(transform.Find("collectables").gameObject);
        }
        else
        {
            collectablesAnimator = transform.Find("collectables").GetComponent<Animator>();
            int levelIndex = SaveSystem.Instance.GetLevelIndex(levelName);
            int secrets = SaveSystem.Instance.GetLevelSecretsCollected(levelIndex);

            // Worlds 2 and 3 replace all three collectable sprites with their world's seed sprite
            // before the uncollected slots are cleared.
            if (world != World.World1)
            {
                Sprite s = world == World.World2 ? world2SeedSprites : world3SeedSprites;
                for (int i = 0; i < 3; i++)
                {
                    transform.Find("collectables").GetChild(i).GetComponent<SpriteRenderer>().sprite = s;
                }
            }

            // Clears the slots from index 2 down to the collected count, so the first slots stay
            // filled. For example, 1 secret clears slots 2 and 1, 3 secrets clear none and 0
            // clears all three.
            for (int i = 2; i >= secrets; i--)
            {
                transform.Find("collectables").GetChild(i).GetComponent<SpriteRenderer>().sprite = null;
            }
        }

        //Handle Trophies
        GameObject trophies = transform.Find("Trophy").gameObject;
        // The trophy is kept only on a finale node that has collectables and at least one secret.
        // Everywhere else it is destroyed, and trophyAnimator stays null.
        if (hasCollectables && isWorldFinale)
        {
            bool hasSecrets = SaveSystem.Instance.GetLevelSecretsCollected(SaveSystem.Instance.GetLevelIndex(levelName)) >= 1;
            if (hasSecrets)
            {
                trophyAnimator = trophies.GetComponent<Animator>();
            }
            else
            {
                Destroy(trophies);
            }
        }
        else
        {
            Destroy(trophies);
        }

        //Handle timetrials
        if (TimeTrialAvailable)
        {
            timetrialSelectorAnimator = transform.Find("Timetrial Popup").GetComponent<Animator>();
            stopwatchAnimator = transform.Find("Stopwatch").GetComponent<Animator>();
            // The medal animator is cached only when a medal was earned, so
            // TriggerMedalCollectedAnimation does nothing otherwise.
            if (medal != TimeTrialTimes.TimeTrialMedal.None)
            {
                medalAnimator = transform.Find("Medal").GetComponent<Animator>();
                transform.Find("Medal").GetComponentInChildren<MedalSprite>().SetMedal(medal);
            }
        }
        else
        {
            Destroy(transform.Find("Timetrial Popup").gameObject);
            Destroy(transform.Find("Medal").gameObject);
        }
    }

    public void SetSelected()
    {
        StartSelectedCoroutine(true);
        FadeLevelText(true);
    }

    /// <summary>
    /// The immediate path sets the end state at once, without a coroutine, for objects that may be
    /// inactive. The isInitialized checks skip animators that are not set up yet. The level text
    /// fades on both paths.
    /// </summary>
    public void UnSelect(bool immediate = false)
    {
        if(immediate)
        {
            ToggleParticleEmission(false);
            if(collectablesAnimator != null && collectablesAnimator.isInitialized)
            {
                collectablesAnimator.SetBool("expand", false);
            }
            if (medalAnimator != null && medalAnimator.isInitialized)
            {
                medalAnimator.SetBool("expand", false);
            }
            if (trophyAnimator != null && trophyAnimator.isInitialized)
            {
                trophyAnimator.SetBool("expand", false);
            }
            SetSpriteAlpha(highlight, 0f);
            if (!complete)
            {
                SetSpriteAlpha(uncompleteLevel, 1f);
            }
        }
        else
        {
            StartSelectedCoroutine(false);
        }

        FadeLevelText(false);
	}

    /// <summary>
    /// When time trials are available, the first call opens the mode popup with normal mode
    /// preselected, and a second call loads the level in the chosen mode. Without time trials the
    /// level loads at once.
    /// </summary>
    public void SelectLevel()
    {
        if (TimeTrialAvailable)
        {
            if(modesOpen)
            {
                LoadLevel(timeTrialMode);
            }
            else
            {
                modesOpen = true;
                if (collectablesAnimator != null)
                {
                    collectablesAnimator.SetBool("expand", false);
                }
                if (medalAnimator != null)
                {
                    medalAnimator.SetBool("expand", false);
                }
                if (trophyAnimator != null)
                {
                    trophyAnimator.SetBool("expand", false);
                }
                timetrialSelectorAnimator.SetBool("expand", true);
                timetrialSelectorAnimator.SetBool("timetrialSelected", false);
                timeTrialMode = false;
            }
        }
        else
        {
            LoadLevel(false);
        }
    }

    /// <summary>
    /// There are only two modes, so toggling the flag moves to the other one. This needs the popup
    /// animator, which exists only when time trials are available.
    /// </summary>
    public void NextMode()
    {
        timeTrialMode = !timeTrialMode;
        timetrialSelectorAnimator.SetBool("timetrialSelected", timeTrialMode);
    }

    /// <summary>
    /// Reverses the popup opening done by SelectLevel: it collapses the popup, expands the node's
    /// badges again and lets the next SelectLevel call reopen the popup.
    /// </summary>
    public void Back()
    {
        timetrialSelectorAnimator.SetBool("expand", false);
        if (collectablesAnimator != null)
        {
            collectablesAnimator.SetBool("expand", true);
        }
        if (medalAnimator != null)
        {
            medalAnimator.SetBool("expand", true);
        }
        if (trophyAnimator != null)
        {
            trophyAnimator.SetBool("expand", true);
        }
        modesOpen = false;
    }

    public void TriggerMedalCollectedAnimation()
    {
        if(medalAnimator != null)
            medalAnimator.SetTrigger("fanfare");
    }

    private void LoadLevel(bool timetrial)
    {
        //Save if collected all secrets
        try
        {
            // Records whether all three secrets were already collected before entering the level.
            // Any exception during the lookup records false instead.
            PersistantSceneData.Instance.SetPreviouslyCollectedAllSecrets(SaveSystem.Instance.GetLevelSecretsCollected(SaveSystem.Instance.GetLevelIndex(levelName)) == 3);
        }
        catch
        {
            PersistantSceneData.Instance.SetPreviouslyCollectedAllSecrets(false);
        }

        //Set timetrial mode
        PersistantSceneData.Instance.EnableTimeTrial(timetrial);

        // These static flags on PuttopolisLevelInit are set from the node's world, and both are
        // false for world 1.
        PuttopolisLevelInit.CameFromIceWorld = (world == World.World2);
        PuttopolisLevelInit.CameFromJungleWorld = (world == World.World3);
        UnloadUnsuedWorldAssetBundles();

        LoadingScreenTransition.LoadSceneTransition(levelName);
    }

    private void UnloadUnsuedWorldAssetBundles()
    {
    }

    public bool SelectUp()
    {
        return SelectOther(Up);
    }

    public bool SelectDown()
    {
        return SelectOther(Down);
    }

    public bool SelectLeft()
    {
        return SelectOther(Left);
    }

    public bool SelectRight()
    {
        return SelectOther(Right);
    }

    /// <summary>
    /// Hands the selection to an unlocked neighbour: the neighbour fades in, this node fades out,
    /// and the caller must then treat the neighbour as current. For a null or locked neighbour it
    /// returns false and changes nothing.
    /// </summary>
    private bool SelectOther(OverworldLevelSelector other)
    {
        if (other != null && other.unlocked)
        {
            other.SetSelected();
            StartSelectedCoroutine(false);
            FadeLevelText(false);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Stopping the running fade first keeps two coroutines from writing the same alphas. The new
    /// fade starts from whatever alpha the old one reached.
    /// </summary>
    private void StartSelectedCoroutine(bool selected)
    {
        if(selectRoutine != null)
            StopCoroutine(selectRoutine);
        selectRoutine = StartCoroutine(ToggleSelectedRoutine(selected));
    }

	#region Helper Functions
    private void ToggleParticleEmission(bool enabled)
    {
        ParticleSystem.EmissionModule em = selectedParticles.emission;
        em.enabled = enabled;
    }

	private void SetSpriteAlpha(SpriteRenderer renderer, float alpha)
	{
		Color c = renderer.color;
		c.a = alpha;
		renderer.color = c;
	}

    /// <summary>
    /// Fades from the current alphas rather than from 0 or 1, so an interrupted fade carries on
    /// smoothly. The loop ends before amount reaches 1, so the final assignments set the exact end
    /// values. At 60 frames per second the 0.1 second fade takes about six frames.
    /// </summary>
    private IEnumerator ToggleSelectedRoutine(bool selected)
    {
        ToggleParticleEmission(selected);

        if(collectablesAnimator != null)
        {
            collectablesAnimator.SetBool("expand", selected);
        }
        if (medalAnimator != null)
        {
            medalAnimator.SetBool("expand", selected);
        }
        if (stopwatchAnimator != null)
        {
            stopwatchAnimator.SetBool("expand", selected);
        }
        if (trophyAnimator != null)
        {
            trophyAnimator.SetBool("expand", selected);
        }

        float highlightStartAlpha = highlight.color.a;
        float uncompleteStartAlpha = uncompleteLevel.color.a;
        float time = 0f;
        while(time < SelectedTransitionTime)
        {
            float amount = Mathf.InverseLerp(0f, SelectedTransitionTime, time);

            SetSpriteAlpha(highlight, Mathf.Lerp(highlightStartAlpha, selected ? 1f : 0f, amount));
            if (!complete)
            {
                SetSpriteAlpha(uncompleteLevel, Mathf.Lerp(uncompleteStartAlpha, selected ? 0f : 1f, amount));
            }
            time += Time.deltaTime;
            yield return null;
        }

        SetSpriteAlpha(highlight, selected ? 1f : 0f);
        if (!complete)
        {
            SetSpriteAlpha(uncompleteLevel, selected ? 0f : 1f);
        }

        selectRoutine = null;
    }

    /// <summary>
    /// Runs as a global coroutine for 0.5 seconds, starting from the current text opacity, and the
    /// flag image fades along with the text. A running fade is stopped first so that the latest
    /// direction wins.
    /// </summary>
    private void FadeLevelText(bool fadeIn)
    {
        if(levelText != null)
        {
            float startOpacity = levelText.color.a;
            if(levelTextFadeRoutine != null)
            {
                CoroutineUtilities.StopGlobalCoroutien(levelTextFadeRoutine);
            }
            levelTextFadeRoutine = CoroutineUtilities.TransitionCallback(0.5f,
               (f) => SetLevelTextOpacity(Mathf.Lerp(startOpacity, fadeIn ? 1f : 0f, f)),
               () => levelTextFadeRoutine = null);
        }
    }

    private void SetLevelTextOpacity(float opacity)
    {
        if (levelText != null)
        {
            Color c = levelText.color;
            c.a = opacity;
            levelText.color = c;
        }

        if (flagImage != null)
        {
            Color c = flagImage.color;
            c.a = opacity;
            flagImage.color = c;
        }
    }
    #endregion Helper Functions

    /// <summary>
    /// Handle of the running level text fade, cleared by its completion callback.
    /// </summary>
    private Coroutine levelTextFadeRoutine;
}
