// Stand-in for UnityEngine.MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer: renderers that draw nothing.
namespace UnityEngine
{
    /// <summary>Bounds: the MeshFilter's mesh bounds, transformed.</summary>
    public class MeshRenderer : Renderer
    {
        internal override Bounds ComputeWorldBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.mesh != null)
            {
                return LocalToWorldBounds(filter.mesh.bounds);
            }

            return base.ComputeWorldBounds();
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
