/*
 * Shows text messages one at a time in a bar that slides down from the top of the screen, holds,
 * then slides back up. The static Show methods queue message data on the lazily created singleton.
 * When no message is active, OnGUI dequeues the next one and sets font size, colours, bar height
 * and start time from it. On later calls it draws the bar at a height taken from the elapsed time
 * until the message ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DaltaFen.Utilities
{
    public class DropdownMessage : Singleton<DropdownMessage>
    {
        private static readonly Color StandardFontColour = new Color(0.1f, 0.1f, 0.1f, 1);
        private static readonly Color StandardBackgroundColour = new Color(0.9f, 0.9f, 0.9f, 1);
        private static readonly Color ErrorFontColour = new Color(1, 1, 1, 1);
        private static readonly Color ErrorBackgroundColour = new Color(1.0f, 0.38f, 0.54f, 1);

        private const float DropdownTime = 0.2f;

        private const float HeightPadding = 10;
        private const float WidthPadding = 10;

        private GUIStyle style;
        private Queue<MessageData> messageQueue = new Queue<MessageData>();

        private GUIContent content;
        private float contentHeight;

        private Color fontColour;
        private Texture2D background;

        private float lastMessageShowTime;
        private float showMessageTime;
        private bool currentMessageActive;

        /// <summary>
        /// Instance calls this when it first resolves the component, so style and the 1x1
        /// background exist before OnGUI runs. The texture is recoloured for each message rather
        /// than recreated.
        /// </summary>
        public override void OnInit()
        {
            style = new GUIStyle
            {
                fontSize = 37,
                wordWrap = true,
                clipping = TextClipping.Clip
            };

            background = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        }

        /// <summary>
        /// Produces 'TypeName: message', for example 'InvalidOperationException: bad state', with
        /// the stack trace on a new line when requested.
        /// </summary>
        public static void ShowError(Exception ex, bool includeStackTrace = false, float displayTime = 3)
        {
            ShowError(ex.GetType().Name + ": " + ex.Message + (includeStackTrace ? "\n" + ex.StackTrace : ""), displayTime);
        }

        public static void ShowError(string errorMessage, float displayTime = 3)
        {
            ShowMessage(errorMessage, displayTime, 37, ErrorFontColour, ErrorBackgroundColour);
        }

        public static void ShowMessage(string message, float displayTime = 3)
        {
            ShowMessage(message, displayTime, 37, StandardFontColour, StandardBackgroundColour);
        }

        public static void ShowMessage(string message, float displayTime, int fontSize, Color fontColour, Color backgroundColour)
        {
            var display = Instance;
            display.messageQueue.Enqueue(new MessageData()
            {
                FontColour = fontColour,
                BackgroundColour = backgroundColour,
                Content = new GUIContent(message),
                DisplayTime = displayTime,
                FontSize = fontSize
            });
        }

        /// <summary>
        /// The bar disappears at once without sliding up, and the next queued message starts on a
        /// later OnGUI call.
        /// </summary>
        public static void HideCurrentMessage()
        {
            Instance.currentMessageActive = false;
        }

        public static void HideAllMessages()
        {
            Instance.currentMessageActive = false;
            Instance.messageQueue.Clear();
        }

        public static void ClearQueue()
        {
            Instance.messageQueue.Clear();
        }

        private void OnGUI()
        {
            if (currentMessageActive)
            {
                GUI.contentColor = fontColour;

                // For a 3 second display, the bar grows to full height from 0 to 0.2 s, stays full
                // until 3.2 s, then shrinks until 3.4 s. At 3.3 s, InverseLerp(3.4, 3.2, 3.3)
                // gives 0.5. After 3.4 s the message ends.
                float messageShownTime = Time.time - lastMessageShowTime;

                float uncappedPercentShown = 0;
                if ( messageShownTime < DropdownTime)
                    uncappedPercentShown = Mathf.InverseLerp(0, DropdownTime, messageShownTime);
                else if (messageShownTime < DropdownTime + showMessageTime)
                    uncappedPercentShown = 1;
                else if (messageShownTime > showMessageTime + 0.4f )
                {
                    uncappedPercentShown = 0;
                    currentMessageActive = false;
                }
                else
                    uncappedPercentShown = Mathf.InverseLerp(0.4f + showMessageTime, DropdownTime + showMessageTime, messageShownTime);

                float barHeight = contentHeight * uncappedPercentShown;

                Rect bar = new Rect(0, 0, Screen.width, barHeight);
                GUI.DrawTexture(bar, background);

                // The label sits 10 in from the left and top of the bar, whose 1x1 texture is
                // stretched across the whole screen width.
                bar.x += 10;
                bar.width -= 10;
                bar.y += 10;
                bar.height -= 10;
                GUI.Label(bar, content, style);
            }
            else if (messageQueue.Count > 0)
            {
                // Starting a message draws nothing on this call; the bar first appears on the next
                // one.
                var data = messageQueue.Dequeue();

                style.fontSize = data.FontSize;
                content = data.Content;
                // 20 is added to the wrapped text height to leave room around the text, which is
                // drawn 10 down from the bar's top.
                contentHeight = style.CalcHeight(content, Screen.width) + 20;
                fontColour = data.FontColour;
                background.SetPixel(0,0, data.BackgroundColour);
                // Apply uploads the changed pixel; without it the bar keeps the previous message's
                // colour.
                background.Apply();

                showMessageTime = data.DisplayTime;
                lastMessageShowTime = Time.time;
                currentMessageActive = true;
            }
        }

        private class MessageData
        {
            public Color FontColour;
            public Color BackgroundColour;
            public GUIContent Content;
            public float DisplayTime;
            public int FontSize;
        }
    }
}
