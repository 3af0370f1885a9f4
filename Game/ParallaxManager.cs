/*
 * Empty component with no members, carrying only a documentation attribute.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/parallax-manager")]
public class ParallaxManager : MonoBehaviour
{
}
