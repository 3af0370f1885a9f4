/*
 * Wraps one player GameObject and builds its state, movement, graphics and gameplay objects, each
 * handed this wrapper so they can reach one another. The constructor only creates them; Initialise
 * must run afterwards so they can fetch components, then Update and LateUpdate forward the frame
 * calls in a fixed order.
 */
using UnityEngine;

[RequireComponent(typeof(MovementEvents))]
public class PlayerData
{
    private GameObject gameObject;
    private Transform transform;
    
	public PlayerData(GameObject gameObject)
    {
        this.gameObject = gameObject;
        this.transform = gameObject.transform;

        State = new PlayerState(this);
        // MovementData must exist before GraphicsData, because the PlayerGraphicsData constructor
        // reads MovementData.MovementParameters.
        MovementData = new PlayerMovementData(this);
        GraphicsData = new PlayerGraphicsData(this);
        GameplayData = new PlayerGameplayData(this);
    }

    #region Properties
    public PlayerMovementData MovementData { get; private set; }
    public PlayerGraphicsData GraphicsData { get; private set; }
    public PlayerGameplayData GameplayData { get; private set; }
    public PlayerPhysicsData PhysicsData { get { return MovementData.PhysicsData; } }
    public GameObject GameObject { get { return gameObject; } }
    public Transform Transform { get { return transform; } }
    public PlayerState State { get; private set; }
    #endregion

    public void Initialise()
    {
        MovementData.Initialise();
        GameplayData.Initilise();
        GraphicsData.Initialise();
    }

    public void Update()
    {
        State.Update();
        MovementData.Update();
    }

    public void LateUpdate()
    {
        GraphicsData.LateUpdate();
    }
}
