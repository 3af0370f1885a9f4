// Stand-in for the Nintendo SDK's nn::hid vibration: handles and device info for the pads' motors; each motor keeps whether it was initialised and the last value sent to it.
using System.Collections.Generic;

namespace nn.hid
{
    public struct VibrationDeviceHandle
    {
        public int _storage;
    }

    public struct VibrationDeviceInfo
    {
        internal int storage;

        public override string ToString()
        {
            if (storage == 0)
            {
                return "VibrationDeviceInfo(none)";
            }
            NpadId id = (NpadId)((storage >> 8) - 1);
            return "VibrationDeviceInfo(" + id + ", " + ((storage & 0xFF) == 1 ? "left" : "right") + " motor)";
        }
    }

    public struct VibrationValue
    {
        public float amplitudeLow;
        public float amplitudeHigh;

        public static VibrationValue Make()
        {
            return new VibrationValue();
        }
    }

    public static class Vibration
    {
        /// <summary>
        /// The motors that were initialised (by handle) and the value each was last sent.
        /// </summary>
        private static readonly Dictionary<int, VibrationValue> initialisedMotors = new Dictionary<int, VibrationValue>();

        /// <summary>
        /// Fills in one handle per motor of a pad of this style (a single Joy-Con has one, other
        /// styles two), at most count, and returns how many were filled in.
        /// </summary>
        public static int GetDeviceHandles(VibrationDeviceHandle[] pOutValues, int count, NpadId npadId, NpadStyle npadStyle)
        {
            int motors = 2;
            if (npadStyle == NpadStyle.None)
            {
                motors = 0;
            }
            else if (npadStyle == NpadStyle.JoyLeft || npadStyle == NpadStyle.JoyRight)
            {
                motors = 1;
            }
            int filled = System.Math.Min(motors, System.Math.Min(count, pOutValues.Length));
            for (int i = 0; i < filled; i++)
            {
                int motor = motors == 1 && npadStyle == NpadStyle.JoyRight ? 2 : i + 1;
                pOutValues[i]._storage = (((int)npadId + 1) << 8) | motor;
            }
            return filled;
        }

        public static void GetDeviceInfo(ref VibrationDeviceInfo pOutValue, VibrationDeviceHandle handle)
        {
            pOutValue.storage = handle._storage;
        }

        /// <summary>
        /// Readies the motor for values, at rest; a handle that names no motor is ignored.
        /// </summary>
        public static void InitializeDevice(VibrationDeviceHandle handle)
        {
            if (handle._storage != 0 && !initialisedMotors.ContainsKey(handle._storage))
            {
                initialisedMotors[handle._storage] = new VibrationValue();
            }
        }

        /// <summary>
        /// The motor runs at this value until the next; a motor never initialised takes none.
        /// </summary>
        public static void SendValue(VibrationDeviceHandle handle, VibrationValue value)
        {
            if (initialisedMotors.ContainsKey(handle._storage))
            {
                initialisedMotors[handle._storage] = value;
            }
        }

        /// <summary>
        /// Stand-in addition for the host and tests: the value the motor at this handle runs at,
        /// zero if it was never initialised.
        /// </summary>
        public static VibrationValue GetSentValue(VibrationDeviceHandle handle)
        {
            VibrationValue value;
            initialisedMotors.TryGetValue(handle._storage, out value);
            return value;
        }

        /// <summary>
        /// No motor initialised, whenever EngineLoop.Reset runs.
        /// </summary>
        internal static void Reset()
        {
            initialisedMotors.Clear();
        }
    }
}
