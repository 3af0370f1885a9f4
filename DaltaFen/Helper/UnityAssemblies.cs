namespace DaltaFen.Helper
{
    /// <summary>
    /// The available compilation modes of unity scripts
    /// </summary>
    public enum UnityAssemblies
    {
        /// <summary>
        /// Editor variants are compiled only for the editor, never into player builds.
        /// </summary>
        FirstPass,
        Main,
        EditorFirstPass,
        EditorMain
    }
}
