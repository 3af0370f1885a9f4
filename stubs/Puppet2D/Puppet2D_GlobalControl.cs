// Stand-in for Puppet2D's Puppet2D_GlobalControl: the skeletal-animation controller, a behaviour with no state the game uses.
using UnityEngine;

public class Puppet2D_GlobalControl : MonoBehaviour
{
}
