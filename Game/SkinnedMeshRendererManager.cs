/// <summary>
/// The scene's manager of skinned mesh renderers (the Puppet2D characters), which the extra
/// cameras (environment, lighting, reflection) keep a reference to.
/// </summary>
public class SkinnedMeshRendererManager
{
    public static SkinnedMeshRendererManager Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<SkinnedMeshRendererManager>(LifetimeManager.Scope.Scene);
        }
    }
}
