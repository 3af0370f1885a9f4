using UnityEngine;

public class HideCursor : MonoBehaviour 
{
	void Start()
	{
		// The cursor stays usable in the Windows and macOS editors. Builds hide and lock it.
		if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
		{
			//generally, we don't want cursors during gameplay
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
	}
	
}
