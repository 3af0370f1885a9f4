using UnityEngine;

/// <summary>
/// Puts the renderer on this object (a MeshRenderer, whose inspector shows no sorting settings)
/// on a 2D sorting layer and order. The settings apply when the component wakes and whenever
/// they are set.
/// </summary>
public class MeshSortingLayer : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The name of the sorting layer to render on")]
    private string sortingLayerName = "Default";

    [SerializeField]
    [Tooltip("The order within the sorting layer")]
    private int sortingOrder;

    public string SortingLayerName
    {
        get { return sortingLayerName; }
        set
        {
            sortingLayerName = value;
            Renderer meshRenderer = GetComponent<Renderer>();
            if (meshRenderer != null)
            {
                meshRenderer.sortingLayerName = sortingLayerName;
            }
        }
    }

    public int SortingOrder
    {
        get { return sortingOrder; }
        set
        {
            sortingOrder = value;
            Renderer meshRenderer = GetComponent<Renderer>();
            if (meshRenderer != null)
            {
                meshRenderer.sortingOrder = sortingOrder;
            }
        }
    }

    private void Awake()
    {
        Renderer meshRenderer = GetComponent<Renderer>();
        if (meshRenderer != null)
        {
            meshRenderer.sortingLayerName = sortingLayerName;
            meshRenderer.sortingOrder = sortingOrder;
        }
    }
}
