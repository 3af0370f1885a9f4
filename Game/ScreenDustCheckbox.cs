using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ScreenDustCheckbox : MonoBehaviour {
	
	private Toggle checkbox;
	
	/// <summary>
	/// Copies the toggle's state into the stored value.
	/// </summary>
	public void CheckboxToggled()
	{
		CustomQuality.Instance.ScreenDust = checkbox.isOn;
	}
	
	// Use this for initialization
	void Start () 
	{
		checkbox = GetComponent<Toggle>();
		checkbox.isOn = CustomQuality.Instance.ScreenDust;
	}
}
