using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// taken from https://stackoverflow.com/questions/48627421/unity-5-event-handling-update-ui-scrollview-relative-to-currently-selected-obje 
/// This script makes the assumption that the Scroll Rect has a vertical
/// content size greater than the height of the viewport.
/// 
/// This script will adjust the "Scroll Rect"s position according to the scroll magnitude every time the
///  user navigates to a new selectable UI object using the
/// EventSystem.
/// </summary>

public class EventSensitiveScrollRect : MonoBehaviour
{

    // Margin of element's height to scroll when out of view.
    private static float SCROLL_MARGIN = 0.3f;
    ScrollRect sr;

    public void Awake()
    {
        sr = gameObject.GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Scrolls vertically only, and only when the selected object lies outside the viewport. The
    /// object's local y is treated as a content position, so it should be a direct child of
    /// content.
    /// </summary>
    public void OnUpdateSelected(GameObject selectedObject)
    {
        float contentHeight = sr.content.rect.height;
        float viewportHeight = sr.viewport.rect.height;
        // Get the top and bottom of the selected UI object.
        float objectTop = selectedObject.transform.localPosition.y + selectedObject.GetComponent<RectTransform>().rect.height / 2;
        float objectBottom = selectedObject.transform.localPosition.y - selectedObject.GetComponent<RectTransform>().rect.height / 2;
        // Get the current top and bottom of the viewport with respect
        // to the content.
        float viewTop = (contentHeight - viewportHeight) * sr.normalizedPosition.y - contentHeight;
        float viewBottom = viewTop + viewportHeight;
        // If the object is above the viewport, move the viewport up to
        // the object plus a margin.
        // Else if the object is below the viewport, move the viewport
        // down to the object minus a margin.
        // Else don't scroll.
        float newViewTopRelativeToContent;
        if (objectTop > viewBottom)
        {
            // The margin is a fraction of the object's height. A height of 40 at 0.3 adds 12.
            newViewTopRelativeToContent = objectTop - viewportHeight
                + selectedObject.GetComponent<RectTransform>().rect.height * SCROLL_MARGIN;
        }
        else if (objectBottom < viewTop)
        {
            newViewTopRelativeToContent = objectBottom
                 - selectedObject.GetComponent<RectTransform>().rect.height * SCROLL_MARGIN;
        }
        else
        {
            return;
        }

        // This inverts the viewTop formula. Content must be taller than the viewport; equal
        // heights divide by zero. Clamp01 keeps the result in range.
        float newNormalizedPositionY = (newViewTopRelativeToContent + contentHeight)
            / (contentHeight - viewportHeight);
        // X is set to 0, so any horizontal scroll is reset.
        sr.normalizedPosition = new Vector2(0, Mathf.Clamp01(newNormalizedPositionY));
    }
}
