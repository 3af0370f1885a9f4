/*
 * Unity wrapper that builds a CommandFactory in Start from this object's player data and control
 * mapping, then forwards each FixedUpdate to it.
 */
using UnityEngine;

[DocumentationNotRequired]
[RequireComponent(typeof(ControlMappingComponent))]
public class CommandFactoryComponent : MonoBehaviour
{
    private CommandFactory factory;

    private void Start()
    {
        factory = new CommandFactory(PlayerInfo.Instance.GetPlayerData(gameObject), GetComponent<ControlMappingComponent>().ControlMapping);
    }

    void FixedUpdate()
    {
        factory.FixedUpdate();
    }

}
