/*
 * Holds a Button assigned in the inspector and exposes it read-only through NextSelect.
 */
using UnityEngine;
using UnityEngine.UI;
   
public class ButtonClickNextSelect : MonoBehaviour 
{
    public Button NextSelect
    {
        get
        {
            return nextSelect;
        }
    }

    [SerializeField]
    private Button nextSelect;
}
