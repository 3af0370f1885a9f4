// Stand-in for InControl's InControlManager: the component of the "InControlManager" prefab that runs InControl's InputManager. Here the host drives InputManager itself, so the component has nothing to do.
using UnityEngine;

namespace InControl
{
    public class InControlManager : MonoBehaviour
    {
    }
}
