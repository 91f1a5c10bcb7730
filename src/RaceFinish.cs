/*
 * Toggles the race HUD overlays: RaceStarted hides all three, RaceFinished shows the finish and
 * ghost overlays, and RaceDNF shows the DNF overlay; only RaceStarted hides anything.
 */
using UnityEngine;

namespace TeldaLin
{
    public class RaceFinish : MonoBehaviour
    {
        public GameObject finishHud;
        public GameObject dnfHud;
        public GameObject ghostHud;

        public void RaceStarted()
        {
            finishHud.SetActive(false);
            dnfHud.SetActive(false);
            ghostHud.SetActive(false);
        }

        public void RaceFinished()
        {
            finishHud.SetActive(true);
            ghostHud.SetActive(true);
        }

        public void RaceDNF()
        {
            dnfHud.SetActive(true);
        }
    }
}
