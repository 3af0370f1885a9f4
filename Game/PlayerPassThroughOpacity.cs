/*
 * Fades an object's sprite or material to a set opacity while any player is inside its trigger. It
 * returns the object to full opacity once the last player has left or been killed. Enter and exit
 * events from the required trigger detector keep a list of occupying players. An entry that leaves
 * exactly one player in the list starts the fade and fires the optional fall-through and
 * per-player pass-through events. Opacity goes to the SpriteRenderer if there is one, otherwise to
 * a material found in Update from a parent mesh renderer. Each fade is one coroutine that starts
 * from the current alpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[LinkedDocumentation("https://docs.example/document/player-pass-through-opacity")]
[RequireComponent(typeof(MultiLayerCollisionTriggerDetectorComponent))]
public class PlayerPassThroughOpacity : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The opacity to fade the sprite to when the player enters the collider")]
	private float opacity;
	public float Opacity { get { return opacity; } 
		set{
			opacity = value;
		}
	}
	[SerializeField]
	[Tooltip("The time in seconds it takes to transistion to the fade opacity")]
	private float fadeTime;
	public float FadeTime { get { return fadeTime; } 
		set{
			fadeTime = value;
		}
	}
	[SerializeField]
	[Tooltip("The time in seconds it takes to resolidify after fading")]
	private float solidifyTime;
	public float SolidifyTime { get { return solidifyTime; } 
		set{
			solidifyTime = value;
		}
	}

	[SerializeField]
	[Tooltip("Fire player pass through event")]
	private bool firePlayerPassThroughEvent;
	public bool FirePlayerPassThroughEvent { get { return firePlayerPassThroughEvent; } set { firePlayerPassThroughEvent = value; } }

	public readonly EventBroadcaster PlayerOnePassedThrough = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTwoPassedThrough = new EventBroadcaster();
	Coroutine fadeRoutine;
	SpriteRenderer spriteRenderer;
	Material material;
	bool materialHasColour;

	/// <summary>
	/// Reads alpha with the same precedence SetOpacity writes it: the sprite colour, then _Color,
	/// then _BaseColor, then _TintColor.
	/// </summary>
	float CurrentOpacity
	{
		get
		{
			if (spriteRenderer == null)
				return materialHasColour ? material.color.a : material.HasProperty("_BaseColor") ? material.GetColor("_BaseColor").a : material.GetColor("_TintColor").a;
			return spriteRenderer.color.a;
		}
	}

	/// <summary>
	/// Players currently inside the trigger; each player is stored once.
	/// </summary>
	List<PlayerData> occupyingPlayers = new List<PlayerData>();

	void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
        // some objects apply opacity to their material since it allows for this component to work with SpriteRenderer & Unlit mesh objects
        var detector = GetComponent<MultiLayerCollisionTriggerDetectorComponent>();
		if (detector != null)
		{
			detector.PlayerTriggerEnter.AddListener((data) =>
			{
				var eventData = (PlayerEventArguments)data;
				if (!occupyingPlayers.Contains(eventData.PlayerData))
					occupyingPlayers.Add(eventData.PlayerData);
				// A count of one after the add means the trigger was empty before, so a second
				// player entering does not restart the fade or fire the events again.
				if (occupyingPlayers.Count == 1)
				{
					StartFadeRoutine(opacity, fadeTime);
	            if(firePlayerPassThroughEvent)
		            eventData.PlayerData.MovementData.MovementEvents.TriggerPlayerFallThroughtPlatform();
					if (eventData.PlayerData == PlayerInfo.Instance.PlayerOneData)
						PlayerOnePassedThrough.Broadcast(null);
					if (eventData.PlayerData == PlayerInfo.Instance.PlayerTwoData)
						PlayerTwoPassedThrough.Broadcast(null);
				}
			});
			detector.PlayerTriggerExit.AddListener((data) =>
			{
				var eventData = (PlayerEventArguments)data;
				RemovePlayer(eventData.PlayerData);
			});
		}

		// Killed players are removed too, so a death inside the trigger still lets the object
		// return to opaque.
		PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerKilled.AddListener(() =>
        {
            RemovePlayer(PlayerInfo.Instance.PlayerOneData);
        });

		PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerKilled.AddListener(() =>
        {
            RemovePlayer(PlayerInfo.Instance.PlayerTwoData);
        });
	}

	/// <summary>
	/// Does nothing for players not in the list. When the last player is removed, the object fades
	/// back to alpha 1 over solidifyTime.
	/// </summary>
	void RemovePlayer(PlayerData player)
	{
		if (occupyingPlayers.Contains(player))
		{
			occupyingPlayers.Remove(player);
			if (occupyingPlayers.Count == 0)
				StartFadeRoutine(1, solidifyTime);
		}
	}

	void Update()
	{
        // Objects without a SpriteRenderer look up a material once. A MeshRenderer on this object
        // or a parent is preferred, with a SkinnedMeshRenderer as the fallback.
        if (spriteRenderer == null && material == null)
        {
            var meshRend = GetComponentInParent<MeshRenderer>();
            if (meshRend != null)
                material = meshRend.material;
            else
                material = GetComponentInParent<SkinnedMeshRenderer>().material;
            materialHasColour = material.HasProperty("_Color");
        }
	}

	/// <summary>
	/// Stopping the running fade first keeps two coroutines from writing opposite values. Starting
	/// from CurrentOpacity lets a reversed fade continue from wherever the last one stopped.
	/// </summary>
	void StartFadeRoutine(float endOpacity, float time)
	{
		if (fadeRoutine != null)
			StopCoroutine(fadeRoutine);
		fadeRoutine = StartCoroutine(FadeSprite(CurrentOpacity, endOpacity, time));
    }

    void SetOpacity(float newOpacity)
    {
        // When the material has neither _Color nor _BaseColor, the colour starts from mid grey and
        // is written to _TintColor.
        var col = spriteRenderer != null ? spriteRenderer.color : materialHasColour ? material.color : (material.HasProperty("_BaseColor") ? material.GetColor("_BaseColor") : new Color(0.5f, 0.5f, 0.5f, 1));
        col.a = newOpacity;
        if (spriteRenderer == null)
        {
            if (material.HasProperty("_Color"))
                material.color = col;
            else if (material.HasProperty("_BaseColor"))
                material.SetColor("_BaseColor", col);
            else
                material.SetColor("_TintColor", col);
        }
        else
            spriteRenderer.color = col;
    }
	
	/// <summary>
	/// Alpha is interpolated by elapsed time; for example, a fade from 1 to 0.3 over 0.5 seconds
	/// gives 0.65 after 0.25 seconds. The final set lands exactly on the end value, and a time of
	/// zero or less jumps straight to it.
	/// </summary>
	IEnumerator FadeSprite(float startOpacity, float endOpacity, float time)
	{
		var currentTime = 0f;
        SetOpacity(startOpacity);

        while (currentTime < time)
		{
			currentTime += Time.deltaTime;
			SetOpacity(Mathf.Lerp(startOpacity, endOpacity, Mathf.InverseLerp(0, time, currentTime)));
			yield return null;
		}

        SetOpacity(endOpacity);
	}
}
