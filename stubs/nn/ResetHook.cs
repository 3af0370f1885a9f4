// Stand-in for the Nintendo SDK (nn), its reset: pads, motors, user, mounts and open files go back to the start whenever EngineLoop.Reset runs.
using System.Runtime.CompilerServices;
using UnityEngine;

#pragma warning disable CA2255 // a module initializer in a library: it only hooks EngineLoop.Reset

namespace nn
{
    internal static class ResetHook
    {
        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.AfterReset += Reset;
        }

        private static void Reset()
        {
            nn.hid.Npad.Reset();
            nn.hid.Vibration.Reset();
            nn.account.Account.Reset();
            nn.fs.File.Reset();
            nn.fs.Mounts.Reset();
        }
    }
}
