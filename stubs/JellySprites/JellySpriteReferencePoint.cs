// Stand-in for the Jelly Sprites asset's JellySpriteReferencePoint: marks a soft-body point object.
using UnityEngine;

public class JellySpriteReferencePoint : MonoBehaviour
{
    private GameObject m_ParentJellySprite;

    internal GameObject ParentJellySprite
    {
        get { return m_ParentJellySprite; }
        set { m_ParentJellySprite = value; }
    }
}
