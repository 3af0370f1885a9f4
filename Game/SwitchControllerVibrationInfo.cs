/*
 * A debug view that plots each player's Switch vibration amplitudes over the last 240 frames as
 * Vectrosity lines and prints the current values as text. Start fills both sample lists with 240
 * zero samples and creates four 240-point lines. Each Update drops the oldest sample for each
 * player, appends the current high and low amplitudes, refreshes the text and redraws. Both lists
 * must keep exactly maxSamples entries, because UpdateGraphs indexes them and the line points up
 * to maxSamples − 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Gets information relating to the controller's vibration.
/// </summary>
public class SwitchControllerVibrationInfo : MonoBehaviour
{
    /// <summary>
    /// The history length in frames, which is also the point count of every line.
    /// </summary>
    private const int maxSamples = 240;

    private struct Sample
    {
        public float high;
        public float low;
    }

    [SerializeField]
    private Text playerOneText;

    [SerializeField]
    private Text playerTwoText;

    private SwitchVibrationController vibrationController;
    private List<Sample> playerOneSamples = new List<Sample>(maxSamples);
    private List<Sample> playerTwoSamples = new List<Sample>(maxSamples);

    private VectorLine playerOneHigh;
    private VectorLine playerOneLow;
    private VectorLine playerTwoHigh;
    private VectorLine playerTwoLow;

    void Start()
    {
        vibrationController = SwitchVibrationController.Instance;

        // Each line receives its own list through ToList, so the four lines never share one point
        // list.
        List<Vector2> emptyList = new List<Vector2>(maxSamples);

        for (int i = 0; i < maxSamples; i++)
        {
            playerOneSamples.Add(new Sample());
            playerTwoSamples.Add(new Sample());
            emptyList.Add(Vector2.zero);
        }

        playerOneHigh = new VectorLine("p1 high", emptyList.ToList(), 2.0f, LineType.Continuous);
        playerOneHigh.SetColor(Color.red);

        playerOneLow = new VectorLine("p1 low", emptyList.ToList(), 2.0f, LineType.Continuous);
        playerOneLow.SetColor(Color.blue);

        playerTwoHigh = new VectorLine("p2 high", emptyList.ToList(), 2.0f, LineType.Continuous);
        playerTwoHigh.SetColor(Color.red);

        playerTwoLow = new VectorLine("p2 low", emptyList.ToList(), 2.0f, LineType.Continuous);
        playerTwoLow.SetColor(Color.blue);
    }

    void Update()
    {
        //update the data
        playerOneSamples.RemoveAt(0);
        // Removing one sample and adding one per frame keeps the count at 240, with the oldest
        // sample at index 0 and the newest at the end.
        playerOneSamples.Add(new Sample()
        {
            high = vibrationController.PlayerOneHighAmpVibration,
            low = vibrationController.PlayerOneLowAmpVibration,
        });
        playerTwoSamples.RemoveAt(0);
        playerTwoSamples.Add(new Sample()
        {
            high = vibrationController.PlayerTwoHighAmpVibration,
            low = vibrationController.PlayerTwoLowAmpVibration,
        });

        //update text debug display
        playerOneText.text = "P1 - " + vibrationController.PlayerOneVibrationInfo + ", hi: " + vibrationController.PlayerOneHighAmpVibration + ", lo: " + vibrationController.PlayerOneLowAmpVibration;
        playerTwoText.text = "P2 - " + vibrationController.PlayerTwoVibrationInfo + ", hi: " + vibrationController.PlayerTwoHighAmpVibration + ", lo: " + vibrationController.PlayerTwoLowAmpVibration;

        UpdateGraphs();
    }

    private void UpdateGraphs()
    {
        for(int i = 0; i < maxSamples; i++)
        {
            // Spreads the samples across the full screen width: index 0 sits at x 0, index 239 at
            // Screen.width, and index 120 at about half width.
            float x = Mathf.InverseLerp(0, maxSamples - 1, i) * Screen.width;

            var sample = playerOneSamples[i];
            // Each graph has its own baseline (P1 high 80, P1 low 120, P2 high 10, P2 low 40), and
            // amplitude is scaled by 30. An amplitude of 0.5 on P1 high plots at y 95.
            playerOneHigh.points2[i] = new Vector2(x, 80 + sample.high * 30);
            playerOneLow.points2[i] = new Vector2(x, 120 + sample.low * 30);

            sample = playerTwoSamples[i];
            playerTwoHigh.points2[i] = new Vector2(x, 10 + sample.high * 30);
            playerTwoLow.points2[i] = new Vector2(x, 40 + sample.low * 30);
        }

        playerOneHigh.Draw();
        playerOneLow.Draw();
        playerTwoHigh.Draw();
        playerTwoLow.Draw();
    }
}
