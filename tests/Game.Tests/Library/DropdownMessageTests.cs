using DaltaFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // DropdownMessage
    public class DropdownMessageTests
    {
        [Fact]
        public void QueuedMessagesDropDownOneAfterAnother()
        {
            UnityEngine.EngineLoop.Reset();
            DropdownMessage.ShowMessage("Saved", 1);
            DropdownMessage.ShowError("Save failed", 1);
            Assert.Equal("__DaltaFen.Singletons", DropdownMessage.Instance.gameObject.name);

            // The first GUI pass takes the message from the queue, the next draws it.
            EngineLoop.Step(2);
            Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1), GUI.contentColor);

            // Shown for 1 s and 0.4 s of sliding, then the error follows in its own colours.
            EngineLoop.Step(90);
            Assert.Equal(Color.white, GUI.contentColor);
        }
    }
}
