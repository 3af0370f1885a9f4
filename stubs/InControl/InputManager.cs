// Stand-in for InControl's InputManager: the list of attached devices, which the host fills through AttachDevice/DetachDevice.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;

#pragma warning disable CA2255 // a module initializer in a library: it only hooks EngineLoop.Reset

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> readOnlyDevices = devices.AsReadOnly();

        public static event Action<InputDevice> OnDeviceAttached;

        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>
        /// In the order they were attached.
        /// </summary>
        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return readOnlyDevices; }
        }

        public static void AttachDevice(InputDevice inputDevice)
        {
            if (inputDevice == null || devices.Contains(inputDevice))
            {
                return;
            }
            devices.Add(inputDevice);
            if (OnDeviceAttached != null)
            {
                OnDeviceAttached(inputDevice);
            }
        }

        public static void DetachDevice(InputDevice inputDevice)
        {
            if (!devices.Remove(inputDevice))
            {
                return;
            }
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached(inputDevice);
            }
        }

        /// <summary>
        /// Back to the start (no devices, no event handlers, no XInput slot connected) whenever
        /// EngineLoop.Reset runs.
        /// </summary>
        [ModuleInitializer]
        internal static void HookReset()
        {
            EngineLoop.AfterReset += Reset;
        }

        internal static void Reset()
        {
            devices.Clear();
            OnDeviceAttached = null;
            OnDeviceDetached = null;
            XInputDevice.ResetSlots();
        }
    }
}
