/*
 * Base for objects that collected seeds fly to. Subclasses supply initialise, reset and editor
 * setup, and the target position is the transform position plus a serialized offset.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SeedTarget : MonoBehaviour
{

    #region Fields

    [SerializeField]
    protected Vector2 seedTargetPosOffset = Vector2.zero;

    #endregion

    #region Properties

    public Vector2 CustomSeedTargetPosition
    {
        get { return (Vector2)this.transform.position + seedTargetPosOffset; }
    }

    #endregion

    #region Methods

    public abstract void CleanupInitialiseFromEditor();
    public abstract void InitialiseFromEditor(List<Seed> seeds);

    public abstract void Initialise();
    public abstract void Reset();
    #endregion
}
