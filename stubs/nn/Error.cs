// Stand-in for the Nintendo SDK's nn::err: the system error dialog, here a line in the log.
namespace nn.err
{
    public static class Error
    {
        public static void Show(Result result)
        {
            UnityEngine.Debug.LogError("nn.err: " + result);
        }
    }
}
