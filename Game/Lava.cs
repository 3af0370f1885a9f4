/*
 * Defines an empty MonoBehaviour that adds no behavior by itself.
 */
using UnityEngine;

public class Lava : MonoBehaviour
{
}
