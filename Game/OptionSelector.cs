/*
 * Presents a cycling list of named options, each with attached data, inside a Selectable. The
 * current choice shows in a child Text, and a child "Arrows" object is shown while the selector is
 * open. Click opens it, SelectNext and SelectBack step through the list with wraparound, and Back
 * closes it and broadcasts SelectorClosed. Each step broadcasts OptionSelected with the chosen
 * Option. Other scripts fill it with SetOptions and pick a starting entry with SetSelected or
 * SetSelectedData; SetOptions runs Awake itself if Unity has not yet done so.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OptionSelector : Selectable
{
	public readonly EventBroadcaster OptionSelected = new EventBroadcaster();
	public readonly EventBroadcaster SelectorClosed = new EventBroadcaster();

	[SerializeField]
	private bool KeepUnselectedText = false;

	private GameObject arrowIndicators;
	private Text text;

	/// <summary>
	/// Holds one placeholder entry until SetOptions replaces it; SelectedOption stays null until
	/// SetOptions or SetSelected runs, and Click reads its Name.
	/// </summary>
	private List<Option> options = new List<Option>() {
		new Option() {
			Name = "no options set",
			Data = null
		}
	};
	private string unselectedText;
	public bool Opened { get; private set; }
	public Option SelectedOption { get; private set; }
	public int SelectedOptionIndex { get; private set; }
	private bool init = false;
	// If there's an animator, use the Normal trigger on click, Highlighted when back is clicked
	// This is used in the options menu as it's a bit more tricky to set up as a transition
	private Animator animator;

	public class Option
	{
		public string Name;
		public object Data;
	}

	public void Click()
	{
		Opened = true;
		arrowIndicators.SetActive(true);
		text.text = SelectedOption.Name;
		if (animator != null) {
			animator.SetTrigger("Normal");
		}
	}

	public void Back()
	{
		Opened = false;

		if (KeepUnselectedText) {
			text.text = unselectedText;
		}
		arrowIndicators.SetActive(false);
		SelectorClosed.Broadcast();
		if (animator != null) {
			animator.SetTrigger("Highlighted");
		}
	}

	/// <summary>
	/// Steps to the lower index, wrapping from the first entry to the last: with three options at
	/// index 0, the index becomes 2.
	/// </summary>
	public void SelectNext()
	{
		SelectedOptionIndex--;
		if (SelectedOptionIndex < 0)
		{
			SelectedOptionIndex = options.Count - 1;
		}
		SelectedOption = options[SelectedOptionIndex];
		UpdateSelectedOption();
	}

	/// <summary>
	/// Steps to the higher index, wrapping past the end to 0, so from index 2 of three it returns
	/// to 0.
	/// </summary>
	public void SelectBack()
	{
		SelectedOptionIndex++;
		if (SelectedOptionIndex >= options.Count)
		{
			SelectedOptionIndex = 0;
		}
		SelectedOption = options[SelectedOptionIndex];
		UpdateSelectedOption();
	}

	/// <summary>
	/// The list must not be empty, since its first entry becomes selected; this does not broadcast
	/// OptionSelected.
	/// </summary>
	public void SetOptions(IEnumerable<Option> options)
	{
		if (!init) {
			Awake();
		}

		this.options.Clear();
		this.options.AddRange(options);
		SelectedOption = this.options[0];
		SelectedOptionIndex = 0;
		text.text = SelectedOption.Name;
	}

	// For setting as the starting option from the code
	public void SetSelected(int index, bool fireUpdatedEvent = true)
	{
		if (index < 0 || index >= options.Count) {
			Debug.Log("Attempt to set out of range option index: "+index+", with option count: "+options.Count);
			return;
		}
		
		SelectedOption = options[index];
		SelectedOptionIndex = index;
		UpdateSelectedOption(fireUpdatedEvent);
	}

	public void SetSelectedData(object data, bool fireUpdatedEvent = true)
	{
		for (int i = 0; i < options.Count; i++) 
		{
			if (options[i].Data.Equals(data))
			{
				SetSelected(i, fireUpdatedEvent);
				return;
			}
		}

		Debug.LogError("Could not find value that matches data: "+data);
	}

	/// <summary>
	/// Shows the option name while open or when KeepUnselectedText is off; otherwise it keeps the
	/// stored closed-state text.
	/// </summary>
	private void UpdateSelectedOption(bool fireUpdatedEvent = true)
	{
		if (!KeepUnselectedText || Opened) {
			text.text = SelectedOption.Name;
		} else {
			text.text = unselectedText;
		}
		
		if (fireUpdatedEvent) {
			OptionSelected.Broadcast(SelectedOption);
		}
	}
	
	protected override void Awake()
	{
		if (!init) {
			
			init = true;
			
			base.Awake();
			
			arrowIndicators = FindRequiredGameobject("Arrows");
			GameObject textObject = FindRequiredGameobject("Text");
			if (arrowIndicators != null && textObject != null) {
				arrowIndicators.SetActive(false);
				text = textObject.GetComponent<Text>();
			}
			
			// The label is refreshed through LanguageText before it is captured, so unselectedText
			// holds the refreshed text.
			LanguageText languageText = text.GetComponent<LanguageText>();
			if (languageText != null) {
				languageText.UpdateText();
			}
			unselectedText = text.text;

			animator = GetComponent<Animator>();
		}
	}

	private GameObject FindRequiredGameobject(string name)
	{
		Transform path = this.transform.Find(name);
		if (path == null) {
			Debug.LogError("Option selector requires child gameobject called '"+name+"', for options selector: "+this.gameObject.name);
			return null;
		}
		return path.gameObject;
	}
}
