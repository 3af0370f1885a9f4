/*
 * Clicks the Button on the same object whenever the Cancel input is pressed, running all of its
 * onClick listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class CancelButton : MonoBehaviour
{
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();
    }

    private void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            button.onClick.Invoke();
        }
    }
}
