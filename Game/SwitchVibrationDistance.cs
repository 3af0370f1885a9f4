/*
 * Drives one open-ended rumble event per player, and each event grows stronger as its player nears
 * this object. Start creates both events and queues them with the controller. Update rescales them
 * each frame from the players' distances, and OnDestroy marks them finished so the controller
 * drops them.
 */
using UnityEngine;

public class SwitchVibrationDistance : MonoBehaviour
{
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float lowAmplitdue;
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float highAmplitude;
    /// <summary>
    /// Read only in Start, when the events are created; changing Random later does not affect them.
    /// </summary>
    [SerializeField]
    private bool random;
    [SerializeField]
    private float range;

    private SwitchVibrationEvent playerOneEvent;
    private SwitchVibrationEvent playerTwoEvent;

    private PlayerData playerOne;
    private PlayerData playerTwo;

    #region Public Properties

    public float LowAmplitude
    {
        get
        {
            return lowAmplitdue;
        }

        set
        {
            lowAmplitdue = value;
        }
    }

    public float HighAmplitude
    {
        get
        {
            return highAmplitude;
        }

        set
        {
            highAmplitude = value;
        }
    }

    public bool Random
    {
        get
        {
            return random;
        }

        set
        {
            random = value;
        }
    }

    public float Range
    {
        get
        {
            return range;
        }

        set
        {
            range = value;
        }
    }

    #endregion

    private void Start()
    {
        playerOne = PlayerInfo.Instance.PlayerOneData;
        playerTwo = PlayerInfo.Instance.PlayerTwoData;
        // This overload sets the time to float.MaxValue and has no complete condition, so the
        // event runs until MarkFinished.
        playerOneEvent = SwitchVibrationEvent.Create(0, 0, random, null, null);
        playerTwoEvent = SwitchVibrationEvent.Create(0, 0, random, null, null);
        SwitchVibrationController.Instance.AddEvent(playerOne, playerOneEvent);
        SwitchVibrationController.Instance.AddEvent(playerTwo, playerTwoEvent);
    }

    private void Update()
    {
        UpdateEvent(playerOne, playerOneEvent);
        UpdateEvent(playerTwo, playerTwoEvent);
    }

    private void UpdateEvent(PlayerData player, SwitchVibrationEvent ev)
    {
        float distance = Vector2.Distance(transform.position, player.Transform.position);

        // t is 1 at distance 0 and 0 at or beyond range. For example, range 10 and distance 4 give
        // 0.6, so a low amplitude of 0.5 becomes 0.3. A range of 0 makes t 0.
        float t = Mathf.InverseLerp(range, 0, distance);

        ev.LowAmplitude = lowAmplitdue * t;
        ev.HighAmplitude = highAmplitude * t;
    }

    private void OnDestroy()
    {
        playerOneEvent.MarkFinished();
        playerTwoEvent.MarkFinished();
    }
}
