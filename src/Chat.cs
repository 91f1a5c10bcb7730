/*
 * Runs the in-game chat: it shows and hides the panel and button, raises a notification when a
 * message arrives while the panel is closed, keeps the shown history in chatString, and sends
 * typed lines through NetworkController. AddMessage arms scrollDownTimer, and Update moves the
 * view to the bottom when that timer reports true, so auto-scroll depends on Update running each
 * frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TeldaLin
{
    public class Chat : MonoBehaviour
    {
        public GameObject chatButton;
        public ElementToggle chatButtonNotification;
        public GameObject chatPanel;
        public ScrollRect chatScrollRect;
        public TextMeshProUGUI chatText;
        public TMP_InputField chatInput;

        Timer scrollDownTimer = new Timer();

        public string chatString = "";


        public void Setup()
        {
            chatText.text = "";
        }

        public void Update()
        {
            if (scrollDownTimer.Update(Time.deltaTime))
            {
                chatScrollRect.verticalNormalizedPosition = 0.0f;
            }
        }

        public void Activate()
        {
            chatButton.SetActive(true);
            chatPanel.SetActive(true);
        }

        public void Deactivate()
        {
            chatButton.SetActive(false);
            chatPanel.SetActive(false);
        }

        public void Show()
        {
            chatPanel.SetActive(true);
            chatButtonNotification.Hide();
        }

        public void Hide()
        {
            chatPanel.SetActive(false);
        }

        public void Toggle()
        {
            if (chatPanel.activeInHierarchy)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void AddMessage(string message)
        {
            if (!chatPanel.activeInHierarchy)
            {
                chatButtonNotification.Show();
            }

            // Auto scroll down only when previous scroll position was at the very bottom
            float prevVerticalNormalizedPosition = chatScrollRect.verticalNormalizedPosition;

            chatString = chatString + message + "\n";

            // Keeps only the last 4096 characters: a 4000-character buffer plus a 100-character
            // message and its newline gives 4101, so the first 5 characters are dropped, which can
            // cut the oldest line partway.
            if (chatString.Length > 4096)
            {
                chatString = chatString.Substring(chatString.Length - 4096);
            }

            chatText.text = chatString;

            // In a ScrollRect a value of 0 is the bottom, so only a view that was in the lowest
            // tenth before the new text arrived is scrolled down.
            if (prevVerticalNormalizedPosition < 0.1f)
            {
                scrollDownTimer.Start(0.5f, true);
            }
        }

        public void OnInputChanged(string inputMessage)
        {
            // A trailing newline marks Enter; only that last character is removed, and an empty
            // result is not sent but still clears the field.
            if (inputMessage.EndsWith("\n"))
            {
                // Send message on newline, but not just a \n
                string message = inputMessage.Remove(inputMessage.Length - 1);

                if (message.Length > 0)
                {
                    NetworkController.instance.mp.SendChat(message);
                }

                // Immediately remove txt input
                chatInput.text = "";
            }
        }
    }
}
