/*
 * Fills in one world's summary panel on the overworld: seeds collected, gold medals, and whether
 * the secret of the world's trophy level was collected. Start loads save data if needed and finds
 * the Seeds, Gold Medals and Trophy children by name. It hides the whole panel for world 2 or 3
 * until that world is reached, and hides only the gold medal count until the world is complete. It
 * then writes every total.
 */
using UnityEngine;

public class OverworldWorldStats : MonoBehaviour
{
    [SerializeField]
    private World world;

    private GameObject seeds;
    private TextMesh seedText;

    private GameObject goldMedals;
    private TextMesh goldMedalText;

    private TextMesh trophy;

    private void Start()
    {
        // Save data must be loaded before any progress flag below is read.
        if (!SaveSystem.Instance.Loaded)
        {
            SaveSystem.Instance.Load();
        }

        seeds = transform.Find("Seeds").gameObject;
        seedText = seeds.GetComponentInChildren<TextMesh>();
        goldMedals = transform.Find("Gold Medals").gameObject;
        goldMedalText = goldMedals.GetComponentInChildren<TextMesh>();
        trophy = transform.Find("Trophy").GetComponentInChildren<TextMesh>();

        if (world == World.World1)
        {
            if (!SaveSystem.Instance.World1Complete)
            {
                HideMedalTotals();
            }
        }
        else if (world == World.World2)
        {
            if (!SaveSystem.Instance.World2Reached)
            {
                // SetTotals still runs after deactivation, so the texts are filled even while the
                // panel is hidden.
                gameObject.SetActive(false);
            }
            else if (!SaveSystem.Instance.World2Complete)
            {
                HideMedalTotals();
            }
        }
        else if (world == World.World3)
        {
            if (!SaveSystem.Instance.World3Reached)
            {
                gameObject.SetActive(false);
            }
            else if (!SaveSystem.Instance.World3Complete)
            {
                HideMedalTotals();
            }
        }

        SetTotals();
    }

    private void SetTotals ()
    {
        int seedCount;
        if (world == World.World1)
        {
            seedCount = SaveSystem.Instance.TotalWorld1SeedsCollected;
        }
        else if (world == World.World2)
        {
            seedCount = SaveSystem.Instance.TotalWorld2SeedsCollected;
        }
        else
        {
            seedCount = SaveSystem.Instance.TotalWorld3SeedsCollected;
        }
        // World 2 shows its seed count out of 21, and every other world out of 27.
        seedText.text = seedCount + " / " + (world == World.World2 ? "21" : "27");

        // Gold medals likewise show out of 8 for world 2 and out of 10 otherwise.
        string medalMaxString = " / " + (world == World.World2 ? "8" : "10");
        int goldMedalCount = SaveSystem.Instance.GetWorldTotalMedalCount(world, TimeTrialTimes.TimeTrialMedal.Gold);
        goldMedalText.text = goldMedalCount + medalMaxString;

        // Level index whose secret count drives the trophy: 9 for world 1, 17 for world 2 and 27
        // for world 3. A count of one or more shows 1 / 1.
        int trophyIndex = 9;
        if (world == World.World2)
            trophyIndex = 17;
        else if (world == World.World3)
            trophyIndex = 27;
        
        bool puttopolisCollected = SaveSystem.Instance.GetLevelSecretsCollected(trophyIndex) >= 1;
        trophy.text = puttopolisCollected ? "1 / 1" : "0 / 1";
    }

    private void HideMedalTotals ()
    {
        goldMedals.SetActive(false);
    }
}
