using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class VSyncCheckbox : MonoBehaviour {
	
	private Toggle checkbox;
	
	public void CheckboxToggled()
	{
		// Only 1 counts as on. Any other count, 2 included, becomes 1 when toggled.
		QualitySettings.vSyncCount = QualitySettings.vSyncCount == 1 ? 0 : 1;    // sync every V-Blank
	}
	
	// Use this for initialization
	void Start () 
	{
		checkbox = GetComponent<Toggle>();
		checkbox.isOn = QualitySettings.vSyncCount == 1;
	}
}
