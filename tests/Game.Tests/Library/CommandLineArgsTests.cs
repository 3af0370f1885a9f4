/*
 * Checks CommandLineArgs against this test process's own arguments. It finds the first "--name"
 * argument and expects the argument after it as its value, whether the flag is looked up bare and
 * in uppercase or in its full dashed form.
 */
using System;
using DaltaFen.Automation;
using Xunit;

namespace Game.Tests.Library
{
    // CommandLineArgs
    public class CommandLineArgsTests
    {
        [Fact]
        public void FlagsOfThisProcessAreReadWithOrWithoutDashesInAnyCase()
        {
            UnityEngine.EngineLoop.Reset();
            string[] args = Environment.GetCommandLineArgs();
            int flag = Array.FindIndex(args, arg => arg.StartsWith("--") && arg.Length > 2);
            // The upper bound Length-2 makes sure a value follows the flag. The test fails if the
            // runner passed no such flag.
            Assert.InRange(flag, 0, args.Length - 2);

            // Substring(2) drops the dashes and ToUpper checks that case is ignored; for example,
            // "--port" is looked up as "PORT".
            Assert.Equal(args[flag + 1], CommandLineArgs.GetCustomArgument(args[flag].Substring(2).ToUpper()));
            Assert.Equal(args[flag + 1], CommandLineArgs.GetCustomArgument(args[flag]));
            Assert.True(CommandLineArgs.ArgumentPresent(args[flag]));
            Assert.Null(CommandLineArgs.GetCustomArgument("no-such-flag"));
            Assert.False(CommandLineArgs.ArgumentPresent("--no-such-flag"));
        }
    }
}
