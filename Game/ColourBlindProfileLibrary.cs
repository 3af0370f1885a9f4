/*
 * ScriptableObject asset that holds one profile collection per world; ColourBlindManager loads it
 * from Resources as "colourBlindProfiles" and picks World1 to World3 from the scene name.
 */
using UnityEngine;

public class ColourBlindProfileLibrary : ScriptableObject {
	[SerializeField]
	private ColourBlindProfileCollection world1;
	public ColourBlindProfileCollection World1 { get { return world1; } set { world1 = value; } }

	[SerializeField]
	private ColourBlindProfileCollection world2;
	public ColourBlindProfileCollection World2 { get { return world2; } set { world2 = value; } }

	[SerializeField]
	private ColourBlindProfileCollection world3;
	public ColourBlindProfileCollection World3 { get { return world3; } set { world3 = value; } }
}
