using UnityEngine;

[ExecuteInEditMode]
public class MeshUIScaler : MonoBehaviour {

	private RectTransform rectTransform;
	[SerializeField]
	private float scale = 1f;

	// Use this for initialization
	void Start () {
		rectTransform = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
		// Scales the mesh to match the rect, for example a 200x50 rect with scale 0.01 gives (2,
		// 0.5, 1). This also runs in the editor.
		rectTransform.localScale = new Vector3(rectTransform.rect.width * scale, rectTransform.rect.height * scale, 1f);
	}
}
