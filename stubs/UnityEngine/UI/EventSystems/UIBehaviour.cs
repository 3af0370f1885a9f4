// Stand-in for UnityEngine.EventSystems.UIBehaviour: base of the UI components, with the overridable messages they use.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        // Active on an active GameObject and enabled.
        internal bool IsActiveInternal()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
