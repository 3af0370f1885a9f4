/*
 * Lets one player pick a Switch button remapping through a sibling OptionSelector. In
 * single-player mode it shows and edits the single-player mapping. In two-player mode it uses a
 * Joy-Con or full-controller mapping for this component's player, chosen by that player's
 * controller style. Each selection is written into SaveSystem's SwitchRemap, applied through
 * InputHandler and announced on ControlsRemapped, while saving waits until the selector closes.
 */
using UnityEngine;
using DaltaFen.Extensions;
using System;
using System.Linq;
using System.Collections.Generic;

public class SwitchRemapOptionSelector : MonoBehaviour
{
	[SerializeField]
	private bool playerOne;
	public readonly EventBroadcaster ControlsRemapped = new EventBroadcaster();
	
	private OptionSelector optionSelector;
	private bool init = false;

	public void RefreshSelector()
	{
		// if not initilised, start script instead
		if (!init) {
			Start();
			return;
		}

		SaveSystem.SwitchRemapping switchRemapping = SaveSystem.Instance.SwitchRemap;

		if(SwitchControllerManager.SinglePlayer) {
			LoadSelectorOptions(switchRemapping.SwitchRemapSinglePlayer);
		} else {
			// Check both controller styles indepdanently.

			nn.hid.NpadStyle controllerStyle = playerOne ? InputHandler.PlayerOneSwitchInputSource.Style : InputHandler.PlayerTwoSwitchInputSource.Style;

			// A single left or right Joy-Con uses the Joy-Con mapping; any other style uses the
			// full-controller mapping.
			if (controllerStyle == nn.hid.NpadStyle.JoyLeft || controllerStyle == nn.hid.NpadStyle.JoyRight)
			{
				// Do the joycon
				LoadSelectorOptions(playerOne ? switchRemapping.SwitchRemapTwoPlayerJoyConPlayerOne : switchRemapping.SwitchRemapTwoPlayerJoyConPlayerTwo);
				
			}
			else
			{
				// Do the full controller
				LoadSelectorOptions(playerOne ? switchRemapping.SwitchRemapTwoPlayerFullPlayerOne : switchRemapping.SwitchRemapTwoPlayerFullPlayerTwo);
			
			}
		}
	}

	// Use this for initialization
	void Start () {
		init = true;
		optionSelector = GetComponent<OptionSelector>();
		RefreshSelector();

		optionSelector.OptionSelected.AddListener(delegate(object data) {
			SaveSystem.SwitchRemapping switchRemapping = SaveSystem.Instance.SwitchRemap;
			// Option data holds the enum value as an int. It is cast back to the mapping enum of
			// the branch chosen below, which repeats RefreshSelector's choice.
			int selectedData = (int)((OptionSelector.Option)data).Data;


			if(SwitchControllerManager.SinglePlayer) {
				// Single player
				switchRemapping.SwitchRemapSinglePlayer = (SwitchRemappingSinglePlayer)selectedData;
			} else {

				// Two player, do both controllers independently


				nn.hid.NpadStyle controllerStyle = playerOne ? InputHandler.PlayerOneSwitchInputSource.Style : InputHandler.PlayerTwoSwitchInputSource.Style;

				if (controllerStyle == nn.hid.NpadStyle.JoyLeft || controllerStyle == nn.hid.NpadStyle.JoyRight)
				{
					// Do the joycon
					if (playerOne) {
						switchRemapping.SwitchRemapTwoPlayerJoyConPlayerOne = (SwitchRemappingTwoPlayerJoycon)selectedData;
					} else {
						switchRemapping.SwitchRemapTwoPlayerJoyConPlayerTwo = (SwitchRemappingTwoPlayerJoycon)selectedData;
					}
				}
				else
				{
					// Do the full controller

					if (playerOne) {
						switchRemapping.SwitchRemapTwoPlayerFullPlayerOne = (SwitchRemappingTwoPlayerFull)selectedData;
					} else {
						switchRemapping.SwitchRemapTwoPlayerFullPlayerTwo = (SwitchRemappingTwoPlayerFull)selectedData;
					}
				}
			}

			InputHandler.UpdateSwitchControllerSchemes();
			ControlsRemapped.Broadcast();
		});

		// Saving only on close means stepping through the options does not save on every step.
		optionSelector.SelectorClosed.AddListener(delegate() {
			SaveSystem.Instance.Save();
		});
	}

	void OnEnable() {

		RefreshSelector();
	}


	void LoadSelectorOptions<T>(T selectedType) where T : struct, IConvertible
	{
		// Builds one option per value of the enum; names starting with "Alt" show the localised
		// "Alt" string, a space and the rest of the name.
		List<OptionSelector.Option> options = Enum.GetValues(typeof(T)).Cast<T>().Select(t => {
			var option = new OptionSelector.Option();

			option.Name = t.ToString().StartsWith("Alt") ? StringLanguageLibrary.Instance.GetString("Alt", CustomQuality.Instance.Language) + " " + t.ToString().Substring(3) : 
				StringLanguageLibrary.Instance.GetString(t.ToString(), CustomQuality.Instance.Language);

			// Unboxing to int works only for enums whose underlying type is int; other enums throw
			// here.
			option.Data = (int)(object)t;
			return option;
		}).ToList();

		optionSelector.SetOptions(options);

		// The current mapping is selected without firing OptionSelected, so loading neither writes
		// the mapping back nor broadcasts ControlsRemapped.
		optionSelector.SetSelectedData((int)(object)selectedType, false);
	}
}
