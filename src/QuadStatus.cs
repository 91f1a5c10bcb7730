/*
 * Displays health for four propellers and rpm and temperature for four motors. UpdatePropStatus,
 * UpdateRpm and UpdateTemp only store values. Every frame, Update writes a fill factor into each
 * material's "_Percent" float. The text labels are refreshed only when updateLimiter.update()
 * returns true, so they can change less often than the bars.
 */
using UnityEngine;

namespace TeldaLin
{
    public class QuadStatus : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI p1HealthText;
        public TMPro.TextMeshProUGUI p2HealthText;
        public TMPro.TextMeshProUGUI p3HealthText;
        public TMPro.TextMeshProUGUI p4HealthText;
        public TMPro.TextMeshProUGUI m1RpmText;
        public TMPro.TextMeshProUGUI m2RpmText;
        public TMPro.TextMeshProUGUI m3RpmText;
        public TMPro.TextMeshProUGUI m4RpmText;
        public TMPro.TextMeshProUGUI m1TempText;
        public TMPro.TextMeshProUGUI m2TempText;
        public TMPro.TextMeshProUGUI m3TempText;
        public TMPro.TextMeshProUGUI m4TempText;

        public Material p1HealthMat;
        public Material p2HealthMat;
        public Material p3HealthMat;
        public Material p4HealthMat;
        public Material m1RpmMat;
        public Material m2RpmMat;
        public Material m3RpmMat;
        public Material m4RpmMat;
        public Material m1TempMat;
        public Material m2TempMat;
        public Material m3TempMat;
        public Material m4TempMat;

        /// <summary>
        /// Damage as a fraction, where 0 means full health. Example: 0.25 shows as "75%" with a bar
        /// of 0.75.
        /// </summary>
        float dmg1 = 0.0f;
        float dmg2 = 0.0f;
        float dmg3 = 0.0f;
        float dmg4 = 0.0f;

        float rpm1 = 0.0f;
        float rpm2 = 0.0f;
        float rpm3 = 0.0f;
        float rpm4 = 0.0f;
        /// <summary>
        /// Running maximum of every rpm received. No method here lowers it, so each rpm bar is
        /// relative to the highest rpm seen so far.
        /// </summary>
        float rpmMax = 0.0f;

        float temp1 = 0.0f;
        float temp2 = 0.0f;
        float temp3 = 0.0f;
        float temp4 = 0.0f;

        UpdateRateLimiter updateLimiter = new UpdateRateLimiter(5);


        public void UpdatePropStatus(float p1Dmg, float p2Dmg, float p3Dmg, float p4Dmg)
        {
            dmg1 = p1Dmg;
            dmg2 = p2Dmg;
            dmg3 = p3Dmg;
            dmg4 = p4Dmg;
        }

        public void UpdateRpm(float m1Rpm, float m2Rpm, float m3Rpm, float m4Rpm)
        {
            rpm1 = m1Rpm; 
            rpm2 = m2Rpm;
            rpm3 = m3Rpm;
            rpm4 = m4Rpm;
            rpmMax = Mathf.Max(rpmMax, rpm1);
            rpmMax = Mathf.Max(rpmMax, rpm2);
            rpmMax = Mathf.Max(rpmMax, rpm3);
            rpmMax = Mathf.Max(rpmMax, rpm4);
        }

        public void UpdateTemp(float m1Temp, float m2Temp, float m3Temp, float m4Temp)
        {
            temp1 = m1Temp;
            temp2 = m2Temp;
            temp3 = m3Temp;
            temp4 = m4Temp;
        }

        private void Update()
        {
            p1HealthMat.SetFloat("_Percent", DmgToFactor(dmg1));
            p2HealthMat.SetFloat("_Percent", DmgToFactor(dmg2));
            p3HealthMat.SetFloat("_Percent", DmgToFactor(dmg3)); 
            p4HealthMat.SetFloat("_Percent", DmgToFactor(dmg4));

            m1RpmMat.SetFloat("_Percent", RpmToFactor(rpm1));
            m2RpmMat.SetFloat("_Percent", RpmToFactor(rpm2)); 
            m3RpmMat.SetFloat("_Percent", RpmToFactor(rpm3));
            m4RpmMat.SetFloat("_Percent", RpmToFactor(rpm4));

            m1TempMat.SetFloat("_Percent", TempToFactor(temp1));
            m2TempMat.SetFloat("_Percent", TempToFactor(temp2));
            m3TempMat.SetFloat("_Percent", TempToFactor(temp3));
            m4TempMat.SetFloat("_Percent", TempToFactor(temp4));

            if (updateLimiter.update())
            {
                p1HealthText.text = DmgToString(dmg1);
                p2HealthText.text = DmgToString(dmg2);
                p3HealthText.text = DmgToString(dmg3);
                p4HealthText.text = DmgToString(dmg4);

                m1RpmText.text = RpmToString(rpm1);
                m2RpmText.text = RpmToString(rpm2);
                m3RpmText.text = RpmToString(rpm3);
                m4RpmText.text = RpmToString(rpm4);

                m1TempText.text = TempToString(temp1);
                m2TempText.text = TempToString(temp2);
                m3TempText.text = TempToString(temp3);
                m4TempText.text = TempToString(temp4);

            }

        }

        string DmgToString(float dmg)
        {
            // Truncates rather than rounds: a damage of 0.333 gives 66.7 and is shown as "66%".
            int healthi = (int)((1 - dmg) * 100.0f);
            return string.Format("{0:0}%", healthi);
        }

        float DmgToFactor(float dmg)
        {
            return (1.0f - dmg);
        }

        string RpmToString(float rpm)
        {
            // Example: 12345 rpm is shown as "12.3k".
            float value = rpm / 1000.0f;
            return string.Format("{0:0.0}k", value);
        }

        float RpmToFactor(float rpm)
        {
            // Before any non-zero rpm arrives the max is 0 and the bars stay empty.
            return rpmMax > 0.0f ? (rpm / rpmMax) : 0.0f;
        }

        string TempToString(float temp)
        {
            // Truncates toward zero: 45.9 is shown as "45°C".
            int tempi = (int)(temp);
            return string.Format("{0:0}°C", tempi);
        }
        float TempToFactor(float temp)
        {
            // 100 degrees fills the bar and 45 gives 0.45. The value is not clamped, so
            // temperatures above 100 give factors above 1.
            return (temp/100.0f);
        }

    }
}
