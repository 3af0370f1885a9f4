// Stand-in for the Nintendo SDK's nn::hid vibration: handles and device info for the pads' motors; the motors do nothing here.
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

        public static void InitializeDevice(VibrationDeviceHandle handle)
        {
        }

        public static void SendValue(VibrationDeviceHandle handle, VibrationValue value)
        {
        }
    }
}
