using DaltaFen.Helper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CullPropsSection : MonoBehaviour
{
    /// <summary>
    /// Margin added beyond each camera edge, in the same units, so the section turns on slightly
    /// before it scrolls into view.
    /// </summary>
    private const float buffer = 2;
    private float leftX;
    private float rightX;
    public float LeftBoundary { get { return leftX; } }
    public float RightBoundary { get { return rightX; } }

    public float Width { get { return Mathf.Abs(RightBoundary - LeftBoundary); } }
    public float CenterX { get { return (LeftBoundary + RightBoundary) / 2; } }

    private GameObject parent;
    public GameObject PropsParent { get { return parent; } }

    private DuelPlayerCameraManager camera;

    /// <summary>
    /// Cached on first read and never recomputed, even if children move later.
    /// </summary>
    private float? averageCenterX;

    public float AverageCenterX
    {
        get
        {
            if (averageCenterX == null)
            {
                // Average throws when the section has no renderers other than particle renderers.
                averageCenterX = (from r in GetRenderersInPropSection()
                                  select r.transform.position.x).Average();
            }

            return averageCenterX.Value;
        }
    }

    public GameObject GetFarRightObject()
    {
        // Ranks props by their right edge, which is centre x plus half the bounds width.
        return (from r in GetRenderersInPropSection()
                orderby r.transform.position.x + r.bounds.extents.x descending
                select r.gameObject).FirstOrDefault();
    }

    public GameObject GetFarLeftObject()
    {
        return (from r in GetRenderersInPropSection()
                orderby r.transform.position.x - r.bounds.extents.x
                select r.gameObject).FirstOrDefault();
    }

    /// <summary>
    /// Bounds are measured once, before reparenting, so props that move later do not widen the
    /// section. Min and Max throw if no non-particle renderer exists.
    /// </summary>
    private void Start()
    {
        //Get our camera manager
        camera = Camera.main.GetComponent<DuelPlayerCameraManager>();

        //Get the renderer components in all of the children, these represent our props
        var propRenderers = GetRenderersInPropSection();

        //Figure out how wide this section is by getting the min and max bounds from the renderers
        leftX = (from r in propRenderers select r.transform.position.x - r.bounds.extents.x).Min();
        rightX = (from r in propRenderers select r.transform.position.x + r.bounds.extents.x).Max();

        //Create the parent object and make all children properties of it
        parent = new GameObject("Parent");
        // Moving child 0 lowers childCount, so this drains every child. The holder is attached
        // only afterwards, or the loop would pick it up too.
        while (transform.childCount > 0)
        {
            transform.GetChild(0).parent = parent.transform;
        }

        //Make our new parent a child of this prop section
        parent.transform.parent = transform;
    }

    /// <summary>
    /// Example: edges 10..20 with the camera spanning 21..31 gives 10 &lt; 33 and 20 &gt; 19, so
    /// the section stays active.
    /// </summary>
    private void Update()
    {
        //Get when our left boundary moves past our camera right side, we need to re-enable it. Or
        //when our right boundary moves past the left side, we also need to re-enable
        bool enableSection = (leftX < (camera.CameraRightX + buffer)) && (rightX > (camera.CameraLeftX - buffer));

        // Only the holder is deactivated, so this component keeps updating and can switch the
        // section back on.
        parent.SetActive(enableSection);
    }

    private IEnumerable<Renderer> GetRenderersInPropSection()
    {
        //We don't want to check the particle system renderers, because they will never actually show up on camera and 
        //will prevent the parent game object from being disabled
        return from renderer in GetComponentsInChildren<Renderer>(true)
               where !(renderer is ParticleSystemRenderer)
               select renderer;
    }
}
