using UnityEngine;

/// <summary>
/// A legacy script that still exists. Written in TapTapGo.
/// </summary>
[DocumentationNotRequired]
public class SceneLockingManagement : MonoBehaviour
{

}
