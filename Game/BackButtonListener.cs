/*
 * Polls Unity's Cancel input button once per frame from Update.
 */
using UnityEngine;

public class BackButtonListener : MonoBehaviour 
{
	private void Update () 
    {
        var isBackButtonReleased = Input.GetButtonDown("Cancel");

        if(isBackButtonReleased)
        {
        }
	}
}
