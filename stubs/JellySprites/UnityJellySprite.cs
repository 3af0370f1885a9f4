// Stand-in for the Jelly Sprites asset's UnityJellySprite: a JellySprite that names the Unity sprite it would draw.
using UnityEngine;

public class UnityJellySprite : JellySprite
{
    public Sprite m_Sprite;
}
