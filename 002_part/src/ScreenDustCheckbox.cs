using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ScreenDustCheckbox : MonoBehaviour {
	
	private Toggle checkbox;
	
	/// <summary>
	/// Flips the stored value rather than reading the toggle. This relies on Start having synced
	/// isOn to it.
	/// </summary>
	public void CheckboxToggled()
	{
		CustomQuality.Instance.ScreenDust = !CustomQuality.Instance.ScreenDust;
	}
	
	// Use this for initialization
	void Start () 
	{
		checkbox = GetComponent<Toggle>();
		checkbox.isOn = CustomQuality.Instance.ScreenDust;
	}
}
