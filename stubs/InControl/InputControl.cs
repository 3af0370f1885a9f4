// Stand-in for InControl's controls (InputControlType, OneAxisInputControl, InputControl): values set by the host through SetValue, seen from the next frame on.
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// The controls the game reads. A device's Controls list is indexed by these values.
    /// </summary>
    public enum InputControlType
    {
        None,
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        LeftStickButton,
        RightStickButton,
        Action1,
        Action2,
        Action3,
        Action4,
        Start,
        Back,
        Select,
        System,
        Options,
        Pause
    }

    /// <summary>
    /// A value the host sets between frames is read from the next frame (Time.frameCount + 1) on,
    /// and WasPressed/WasReleased hold for that one frame only, as with Unity's Input.
    /// </summary>
    public class OneAxisInputControl
    {
        private float value;
        private float previousValue;
        private int setFrame = int.MinValue;

        public float Value
        {
            get { return IsVisible ? value : previousValue; }
        }

        public bool IsPressed
        {
            get { return Value != 0f; }
        }

        public bool WasPressed
        {
            get { return Time.frameCount == setFrame + 1 && value != 0f && previousValue == 0f; }
        }

        public bool WasReleased
        {
            get { return Time.frameCount == setFrame + 1 && value == 0f && previousValue != 0f; }
        }

        private bool IsVisible
        {
            get { return Time.frameCount > setFrame; }
        }

        /// <summary>
        /// Stand-in addition for the host and tests: the control's raw value (a button 0 or 1, a
        /// stick axis -1 to 1, a trigger 0 to 1). Several sets in one frame count as the last one.
        /// </summary>
        public void SetValue(float newValue)
        {
            int frame = Time.frameCount;
            if (frame != setFrame)
            {
                previousValue = Value;
                setFrame = frame;
            }
            value = newValue;
        }
    }

    public class InputControl : OneAxisInputControl
    {
        public InputControl(InputControlType target)
        {
            Target = target;
        }

        public InputControlType Target { get; private set; }
    }
}
