// Stand-in for InControl's devices (InputDevice, UnityInputDevice, XInputDevice): the host makes them and attaches them through InputManager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public class InputDevice
    {
        private float leftMotor;
        private float rightMotor;

        public InputDevice(string name)
        {
            Name = name;
            Controls = CreateControls();
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Indexed by (int)InputControlType; the None slot is null.
        /// </summary>
        public ReadOnlyCollection<InputControl> Controls { get; protected set; }

        /// <summary>
        /// Stand-in addition for the host and tests: the motor speeds last sent by Vibrate.
        /// </summary>
        public virtual float LeftMotorSpeed
        {
            get { return leftMotor; }
        }

        public virtual float RightMotorSpeed
        {
            get { return rightMotor; }
        }

        public virtual void Vibrate(float leftMotor, float rightMotor)
        {
            this.leftMotor = leftMotor;
            this.rightMotor = rightMotor;
        }

        public void Vibrate(float intensity)
        {
            Vibrate(intensity, intensity);
        }

        internal static ReadOnlyCollection<InputControl> CreateControls()
        {
            Array types = Enum.GetValues(typeof(InputControlType));
            InputControl[] controls = new InputControl[types.Length];
            foreach (InputControlType type in types)
            {
                if (type != InputControlType.None)
                {
                    controls[(int)type] = new InputControl(type);
                }
            }
            return new ReadOnlyCollection<InputControl>(controls);
        }
    }

    public class UnityInputDeviceProfileBase
    {
        internal UnityInputDeviceProfileBase(string name)
        {
            Name = name;
        }

        public string Name { get; protected set; }
    }

    /// <summary>
    /// A gamepad as Unity's joystick input sees it. The profile name is the pad's product name
    /// (e.g. "Xbox 360 Controller", "PlayStation 4 Controller"), and so is the device's Name.
    /// </summary>
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(string profileName)
            : base(profileName)
        {
            Profile = new UnityInputDeviceProfileBase(profileName);
        }

        public UnityInputDeviceProfileBase Profile { get; protected set; }
    }

    /// <summary>
    /// One XInput slot. Every XInputDevice made for the same index shares that slot's connection,
    /// controls and motors, as they would read the same hardware.
    /// </summary>
    public class XInputDevice : InputDevice
    {
        private class Slot
        {
            public bool Connected;
            public ReadOnlyCollection<InputControl> Controls = CreateControls();
            public float LeftMotor;
            public float RightMotor;
        }

        private static readonly Dictionary<int, Slot> slots = new Dictionary<int, Slot>();

        private readonly Slot slot;

        public XInputDevice(int deviceIndex)
            : base("XInput Controller")
        {
            if (deviceIndex < 0)
            {
                throw new ArgumentOutOfRangeException("deviceIndex");
            }
            DeviceIndex = deviceIndex;
            if (!slots.TryGetValue(deviceIndex, out slot))
            {
                slot = new Slot();
                slots[deviceIndex] = slot;
            }
            Controls = slot.Controls;
        }

        public int DeviceIndex { get; private set; }

        public bool IsConnected
        {
            get { return slot.Connected; }
        }

        public override float LeftMotorSpeed
        {
            get { return slot.LeftMotor; }
        }

        public override float RightMotorSpeed
        {
            get { return slot.RightMotor; }
        }

        public override void Vibrate(float leftMotor, float rightMotor)
        {
            slot.LeftMotor = leftMotor;
            slot.RightMotor = rightMotor;
        }

        /// <summary>
        /// Stand-in addition for the host and tests: plugs a pad into (or out of) an XInput slot.
        /// No slot is connected at the start.
        /// </summary>
        public static void SetConnected(int deviceIndex, bool connected)
        {
            new XInputDevice(deviceIndex).slot.Connected = connected;
        }

        internal static void ResetSlots()
        {
            slots.Clear();
        }
    }
}
