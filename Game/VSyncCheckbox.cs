using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class VSyncCheckbox : MonoBehaviour {
	
	private Toggle checkbox;
	
	public void CheckboxToggled()
	{
		// On means 1, off means 0.
		QualitySettings.vSyncCount = checkbox.isOn ? 1 : 0;    // sync every V-Blank
	}
	
	// Use this for initialization
	void Start () 
	{
		checkbox = GetComponent<Toggle>();
		checkbox.isOn = QualitySettings.vSyncCount == 1;
	}
}
