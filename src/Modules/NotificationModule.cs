/*
 * Shows a short yellow message centered near the bottom of the screen for a limited time. Show
 * sets the static message and timer from anywhere. Update counts the timer down each frame and
 * clears the message when it reaches zero. DrawNotificationWindow draws only while both the timer
 * and the message remain, re-centering the window on every draw.
 */
using UnityEngine;

namespace SRHM.Modules
{
    public class NotificationModule
    {
        public Rect WindowRect = new Rect(Screen.width / 2 - 150, Screen.height - 70, 300, 45);
        /// <summary>
        /// These fields are static so any caller can post a message without holding the instance. A
        /// new Show call replaces the current message and restarts its timer.
        /// </summary>
        private static string _message = "";
        private static float _timer = 0f;

        public static void Show(string message, float duration = 2.5f)
        {
            _message = message;
            _timer = duration;
        }

        // Decay timer
        public void Update()
        {
            if (_timer > 0f)
            {
                _timer -= Time.deltaTime;
                if (_timer <= 0f)
                {
                    _message = "";
                }
            }
        }

        public void DrawNotificationWindow()
        {
            if (_timer <= 0f || string.IsNullOrEmpty(_message))
                return;

            WindowRect.x = (Screen.width - WindowRect.width) / 2f;
            WindowRect.y = Screen.height - WindowRect.height - 20f;

            WindowRect = GUILayout.Window(WindowId.Notification, WindowRect, DrawWindowContent, "");
        }
        private void DrawWindowContent(int windowID)
        {
            GUILayout.BeginVertical();
            GUIStyle notifStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                normal = { textColor = Color.yellow },
                fontSize = 12,
                fontStyle = FontStyle.Bold
            };
            GUILayout.Label(_message, notifStyle);
            GUILayout.EndVertical();
        }
    }
}
