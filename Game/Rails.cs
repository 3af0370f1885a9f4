/*
 * A Unity component with no fields or methods, so attaching it adds no behaviour of its own.
 */
using UnityEngine;
using UObject = UnityEngine.Object;

public class Rails : MonoBehaviour
{
}
