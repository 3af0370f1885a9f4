// Stand-in for the Nintendo SDK's nn::account: the console has one user, who is always the preselected one.
namespace nn.account
{
    public struct Uid
    {
        internal ulong value;
    }

    public struct UserHandle
    {
        internal ulong value;
    }

    public static class Account
    {
        private const ulong OnlyUser = 1;

        private static bool initialized;

        public static void Initialize()
        {
            initialized = true;
        }

        public static Result OpenPreselectedUser(out UserHandle handle)
        {
            handle = default(UserHandle);
            if (!initialized)
            {
                return new Result(1, "AccountNotInitialized");
            }
            handle.value = OnlyUser;
            return Result.Success;
        }

        public static Result GetUserId(out Uid uid, UserHandle handle)
        {
            uid = default(Uid);
            if (handle.value != OnlyUser)
            {
                return new Result(2, "InvalidUserHandle");
            }
            uid.value = OnlyUser;
            return Result.Success;
        }

        internal static void Reset()
        {
            initialized = false;
        }
    }
}
