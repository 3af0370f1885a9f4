/*
 * Drives the save-slot menu. Start labels three slot buttons with each profile's last save date
 * and completion percent, or with a localised empty label and a hidden delete button, and it runs
 * again on a language change or after a delete. Picking a slot selects that profile, then either
 * starts the opening cinematic for a fresh game or broadcasts SaveSelected. Deleting takes two
 * steps: ShowDeleteConfirmPanel remembers the slot and swaps panels, then DeleteSaveProfile
 * removes the profile, saves and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;
using DaltaFen;
using DaltaFen.Extensions;
using DaltaFen.Helper;


public class SaveSelect : MonoBehaviour {
	public readonly EventBroadcaster SaveSelected = new EventBroadcaster();
	[SerializeField]
	private Button[] SaveButtons;
	[SerializeField]
	private Button[] DeleteButtons;
	[SerializeField]
	private GameObject DeleteConfirmPanel;
	[SerializeField]
	private GameObject SaveButtonsPanel;
	[SerializeField]
	private Animator CinematicAnimator;
	[SerializeField]
	private Canvas MenuCanvas;
	[SerializeField]
	private Button SwitchBackButton;

	/// <summary>
	/// Slot chosen in ShowDeleteConfirmPanel and used by DeleteSaveProfile.
	/// </summary>
	private int deleteProfileIndex = 0;
	private Font standardFont;
	private bool initilised = false;

	private AssetBundleLoader assetBundleLoader;

	public void SetSaveProfile(int index)
	{
		SaveSystem.Instance.SetSaveProfile(index);
		// A profile at 0 percent with the menu still showing counts as a new game; otherwise the
		// selection goes to SaveSelected listeners.
		if (SaveSystem.Instance.GetGamePercentComplete() == 0 && MenuCanvas.gameObject.activeSelf) {
			CinematicAnimator.SetTrigger("runcinematic");
			// hide menu canvas
			MenuCanvas.gameObject.SetActive(false);
			// trigger load all bundles
			AssetBundleLoader.Instance.LoadSceneBundles("1.1");
		} else {
			SaveSelected.Broadcast();
		}
	}

	public void ShowDeleteConfirmPanel(int index)
	{
		deleteProfileIndex = index;
		DeleteConfirmPanel.SetActive(true);
		SaveButtonsPanel.SetActive(false);
	}

	public void DeleteSaveProfile()
	{
		SaveSystem.Instance.DeleteSaveProfile(deleteProfileIndex);
		SaveSystem.Instance.Save();
		// Running Start again rebuilds the button labels, so the cleared slot now reads as empty.
		Start();
		DeleteConfirmPanel.SetActive(false);
		SaveButtonsPanel.SetActive(true);
	}

	// Use this for initialization
	void Start () 
	{
		assetBundleLoader = AssetBundleLoader.Instance;

		if (!SaveSystem.Instance.Loaded)
		{
			SaveSystem.Instance.Load();
		}

		int currentSaveSlotIndex = SaveSystem.Instance.GetSaveProfileIndex();

		// Each slot is made the active profile in turn because the completion percent is read from
		// the active profile; the original slot is restored after the loop.
		for (int i = 0; i < 3; i++)
		{
			SaveSystem.SaveProfile saveProfile = SaveSystem.Instance.GetSaveProfile(i);
			SaveSystem.Instance.SetSaveProfile(i);
			
			Text buttonText = SaveButtons[i].GetComponentInChildren<Text>();

			// The first button's font is kept as the standard font, so switching away from
			// Japanese can restore it.
			if (standardFont == null) {
				standardFont = buttonText.font;
			} 

			// set the font depending on language
			buttonText.font = CustomQuality.Instance.Language == Language.Japanese ? StringLanguageLibrary.Instance.JapaneseFont : standardFont;

			if (SaveSystem.Instance.GetGamePercentComplete() == 0)
			{
				buttonText.text = StringLanguageLibrary.Instance.GetString("Empty", CustomQuality.Instance.Language);
				//NOTE: DeleteButtons[i].SetActive(false);  DO NOT DO THIS as it breaks moving around the options menu
				DeleteButtons[i].GetComponent<Image>().enabled = false;
				DeleteButtons[i].GetComponent<Button>().enabled = false;
				DeleteButtons[i].GetComponentInChildren<Text>().enabled = false;
			}
			else
			{
				// Maps the game language to a culture for date formatting, using en-AU for any
				// language not listed.
				string formattedButtonText = string.Empty;
				var culture = new CultureInfo("en-AU");
				if(CustomQuality.Instance.Language == Language.Japanese) 
				{
					culture = new CultureInfo("ja-JP");
				} 
				else if(CustomQuality.Instance.Language == Language.German) 
				{
					culture = new CultureInfo("de-AT");
				} 
				else if(CustomQuality.Instance.Language == Language.Chinese) 
				{
					culture = new CultureInfo("zh-CHS");
				} 
				else if(CustomQuality.Instance.Language == Language.French) 
				{
					culture = new CultureInfo("fr-FR");
				} 
				else if(CustomQuality.Instance.Language == Language.Italian) 
				{
					culture = new CultureInfo("it-IT");
				} 
				else if(CustomQuality.Instance.Language == Language.Spanish) 
				{
					culture = new CultureInfo("es-ES");
				} 

				if(CustomQuality.Instance.Language == Language.Japanese) 
				{
					// No need to localise for japanese text. Only japanese font is necessary which we already set.
					formattedButtonText += saveProfile.LastSaveDate.ToLocalTime().ToString(" dd MM yyyy", culture);
				} 
				else 
				{
					formattedButtonText += saveProfile.LastSaveDate.ToLocalTime().ToString(" dd MMMM yyyy", culture);
				}
				
				// Joins the date, which starts with a space, to the percent, so a profile at 42
				// percent ends in " - 42%".
				buttonText.text = string.Format("{0} - {1}%", formattedButtonText, SaveSystem.Instance.GetGamePercentComplete());
			}
		}

		SaveSystem.Instance.SetSaveProfile(currentSaveSlotIndex);

		// refresh save files when language changes; Start runs again on each refresh, so the
		// listener is added only on the first run.
		if (!initilised)
			CustomQuality.Instance.LanguageUpdated.AddListener(UpdateLanguage);

		initilised = true;
	}

	// watch the CustomQuality manager for when the language is changed
	// and refresh set the font required.
	void UpdateLanguage(object data) {
		Language newLanguage = (Language)data;
		// Start only runs again after the first initialisation and while the first save button
		// still exists.
		if (initilised && SaveButtons[0] != null) {
			Start();
		}
	}

	void OnDestroy() {
		CustomQuality.Instance.LanguageUpdated.RemoveListener(UpdateLanguage);
	}
}
