/*
 * Shows the pre-race countdown. Two calls show and hide its panel, and UpdateTime turns the
 * remaining seconds into a two-digit number and writes the text only when it differs from the
 * current text.
 */
using UnityEngine;

namespace TeldaLin
{
    public class StartCountDown : MonoBehaviour
    {
        public GameObject startCountDown;
        public TMPro.TextMeshProUGUI startCountDownText;
        string timeString = "";

        public void UpdateTime(double sec)
        {
            // Adding 1 and truncating rounds up: 2.4 s gives 3, shown as "03". Values wrap at 60,
            // and any result below 1 is shown as "01".
            int time = (int)((sec + 1.0) % 60.0);
            if( time < 1)
            {
                time = 1;
            }

            timeString = TimeToString(time);
            if (timeString != startCountDownText.text)
            {
                startCountDownText.text = timeString;
            }
        }

        public void CountDownStarted()
        {
            startCountDown.SetActive(true);
        }

        public void CountDownFinished()
        {
            startCountDown.SetActive(false);
        }

        private string TimeToString(int timeInSec)
        {
            return string.Format("{0:00}", timeInSec);
        }
    }
}
