namespace DaltaFen.Testing
{
    /// <summary>
    /// How an test is executed.
    /// </summary>
    public enum IntegratedTestAutomationType
    {
        /// <summary>
        /// Must be executed manually from editor.
        /// </summary>
        Editor,

        /// <summary>
        /// May be executed automatically in the editor.
        /// </summary>
        RunTests,

        /// <summary>
        /// May be executed automatically from a build (non editor) .
        /// </summary>
        RunTestsBuild,
    }

    /// <summary>
    /// The results state of a test.
    /// </summary>
    public enum IntegratedTestState
    {
        /// <summary>
        /// Has not yet been tested.
        /// </summary>
        Pending,

        /// <summary>
        /// Test passed.
        /// </summary>
        Passed,

        /// <summary>
        /// Test failed.
        /// </summary>
        Failed,

        /// <summary>
        /// There was error while testing.
        /// </summary>
        Error,

        /// <summary>
        /// Testing is in progress.
        /// </summary>
        Running,
    }
}
