/*
 * Shows the trophy only when save data reports at least one secret for its world's level index: 9
 * by default, 17 for World2, 27 for World3.
 */
using UnityEngine;

public class HomeworldTrophy : MonoBehaviour
{
    [SerializeField]
    private World world;

    private void Start()
    {
        int level = 9;
        if (world == World.World2)
        {
            level = 17;
        }
        else if (world == World.World3)
        {
            level = 27;
        }
        //active if any score has been collected
        gameObject.SetActive(SaveSystem.Instance.GetLevelSecretsCollected(level) >= 1);
    }
}
