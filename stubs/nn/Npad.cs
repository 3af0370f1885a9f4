// Stand-in for the Nintendo SDK's nn::hid pads (Npad, NpadJoy): pads are connected and pressed by the host through Npad.Connect/SetInput.
using System;
using System.Collections.Generic;

namespace nn.hid
{
    public enum NpadId
    {
        No1 = 0,
        No2 = 1,
        No3 = 2,
        No4 = 3,
        No5 = 4,
        No6 = 5,
        No7 = 6,
        No8 = 7,
        Handheld = 0x20
    }

    [Flags]
    public enum NpadStyle
    {
        None = 0,
        FullKey = 1 << 0,
        Handheld = 1 << 1,
        JoyDual = 1 << 2,
        JoyLeft = 1 << 3,
        JoyRight = 1 << 4
    }

    /// <summary>
    /// Bits 28 to 31 stay free: the game uses them for its own stick-axis markers.
    /// </summary>
    [Flags]
    public enum NpadButton : long
    {
        A = 1L << 0,
        B = 1L << 1,
        X = 1L << 2,
        Y = 1L << 3,
        StickL = 1L << 4,
        StickR = 1L << 5,
        L = 1L << 6,
        R = 1L << 7,
        ZL = 1L << 8,
        ZR = 1L << 9,
        Plus = 1L << 10,
        Minus = 1L << 11,
        Left = 1L << 12,
        Up = 1L << 13,
        Right = 1L << 14,
        Down = 1L << 15,
        LeftSL = 1L << 24,
        LeftSR = 1L << 25,
        RightSL = 1L << 26,
        RightSR = 1L << 27
    }

    [Flags]
    public enum NpadAttribute
    {
        IsConnected = 1
    }

    public enum NpadHandheldActivationMode
    {
        Dual
    }

    public enum NpadJoyHoldType
    {
        Horizontal
    }

    /// <summary>
    /// Raw stick position, each axis from -32767 to 32767.
    /// </summary>
    public struct AnalogStickState
    {
        public int x;
        public int y;

        public AnalogStickState(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct NpadState
    {
        public NpadButton buttons;
        public AnalogStickState analogStickL;
        public AnalogStickState analogStickR;
        public NpadAttribute attributes;
    }

    public static class Npad
    {
        private const NpadStyle AllStyles = NpadStyle.FullKey | NpadStyle.Handheld | NpadStyle.JoyDual | NpadStyle.JoyLeft | NpadStyle.JoyRight;

        private class Pad
        {
            public NpadStyle Style;
            public NpadButton Buttons;
            public AnalogStickState StickL;
            public AnalogStickState StickR;
        }

        private static readonly Dictionary<NpadId, Pad> pads = new Dictionary<NpadId, Pad>();
        private static NpadStyle supportedStyles = AllStyles;
        private static NpadId[] supportedIds;

        public static void Initialize()
        {
        }

        public static void SetSupportedStyleSet(NpadStyle npadStyle)
        {
            supportedStyles = npadStyle;
        }

        public static void SetSupportedIdType(NpadId[] npadIds)
        {
            supportedIds = (NpadId[])npadIds.Clone();
        }

        /// <summary>
        /// The style of the pad at this id, or None when nothing (supported) is connected there.
        /// </summary>
        public static NpadStyle GetStyleSet(NpadId npadId)
        {
            if (supportedIds != null && Array.IndexOf(supportedIds, npadId) < 0)
            {
                return NpadStyle.None;
            }
            return GetPad(npadId).Style & supportedStyles;
        }

        /// <summary>
        /// Reads the pad as the given style. A pad that is not connected with that style reads as
        /// an empty state whose attributes are 0.
        /// </summary>
        public static void GetState(ref NpadState pOutValue, NpadId npadId, NpadStyle npadStyle)
        {
            pOutValue = new NpadState();
            if ((GetStyleSet(npadId) & npadStyle) == 0)
            {
                return;
            }
            Pad pad = GetPad(npadId);
            pOutValue.buttons = pad.Buttons;
            pOutValue.analogStickL = pad.StickL;
            pOutValue.analogStickR = pad.StickR;
            pOutValue.attributes = NpadAttribute.IsConnected;
        }

        /// <summary>
        /// Stand-in addition for the host and tests: connects a pad of this style at this id, or
        /// disconnects it with NpadStyle.None. Connecting keeps the pad's buttons and sticks.
        /// </summary>
        public static void Connect(NpadId npadId, NpadStyle style)
        {
            Pad pad = GetPad(npadId);
            pad.Style = style;
            if (style == NpadStyle.None)
            {
                pad.Buttons = 0;
                pad.StickL = default(AnalogStickState);
                pad.StickR = default(AnalogStickState);
            }
        }

        /// <summary>
        /// Stand-in addition for the host and tests: the buttons held and stick positions of the
        /// pad at this id, as read from now on.
        /// </summary>
        public static void SetInput(NpadId npadId, NpadButton buttons, AnalogStickState stickL = default(AnalogStickState), AnalogStickState stickR = default(AnalogStickState))
        {
            Pad pad = GetPad(npadId);
            pad.Buttons = buttons;
            pad.StickL = stickL;
            pad.StickR = stickR;
        }

        /// <summary>
        /// No pads connected and every setting back to its start, whenever EngineLoop.Reset runs.
        /// </summary>
        internal static void Reset()
        {
            pads.Clear();
            supportedStyles = AllStyles;
            supportedIds = null;
        }

        internal static NpadStyle GetConnectedStyle(NpadId npadId)
        {
            return GetPad(npadId).Style;
        }

        internal static NpadButton GetButtons(NpadId npadId)
        {
            return GetPad(npadId).Buttons;
        }

        private static Pad GetPad(NpadId npadId)
        {
            Pad pad;
            if (!pads.TryGetValue(npadId, out pad))
            {
                pad = new Pad();
                pads[npadId] = pad;
            }
            return pad;
        }
    }

    public static class NpadJoy
    {
        private static readonly NpadId[] numberedIds = { NpadId.No1, NpadId.No2, NpadId.No3, NpadId.No4, NpadId.No5, NpadId.No6, NpadId.No7, NpadId.No8 };

        public static void SetHandheldActivationMode(NpadHandheldActivationMode mode)
        {
        }

        public static void SetHoldType(NpadJoyHoldType holdType)
        {
        }

        /// <summary>
        /// Joins a single left and a single right Joy-Con into one JoyDual pad at the first id; the
        /// second id is left empty.
        /// </summary>
        public static Result MergeSingleAsDual(NpadId npadId1, NpadId npadId2)
        {
            NpadStyle first = Npad.GetConnectedStyle(npadId1);
            NpadStyle second = Npad.GetConnectedStyle(npadId2);
            bool pair = (first == NpadStyle.JoyLeft && second == NpadStyle.JoyRight) || (first == NpadStyle.JoyRight && second == NpadStyle.JoyLeft);
            if (npadId1 == npadId2 || !pair)
            {
                return new Result(20, "NpadNotSingleJoyPair");
            }
            Npad.Connect(npadId2, NpadStyle.None);
            Npad.Connect(npadId1, NpadStyle.JoyDual);
            return Result.Success;
        }

        /// <summary>
        /// Splits a JoyDual pad: its id keeps the left Joy-Con and the right one moves to the first
        /// free numbered id (it is lost if there is none).
        /// </summary>
        public static void SetAssignmentModeSingle(NpadId npadId)
        {
            if (Npad.GetConnectedStyle(npadId) != NpadStyle.JoyDual)
            {
                return;
            }
            Npad.Connect(npadId, NpadStyle.JoyLeft);
            foreach (NpadId id in numberedIds)
            {
                if (Npad.GetConnectedStyle(id) == NpadStyle.None)
                {
                    Npad.Connect(id, NpadStyle.JoyRight);
                    return;
                }
            }
        }
    }
}
