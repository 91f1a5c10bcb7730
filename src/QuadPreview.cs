/*
 * Shows a preview of a quad model. LoadPreview replaces any current model with a new child
 * instance of the config's model, turns it toward the viewer, and caches its four Motor
 * components. While isRunning is set, Update spins each motor transform about its local y axis.
 * Start calls SetupInstance, so instance must already be assigned when Start runs.
 */
using UnityEngine;

namespace TeldaLin
{
    public class QuadPreview : MonoBehaviour
    {
        public ModelConfig instance;
        public Motor motor1;
        public Motor motor2;
        public Motor motor3;
        public Motor motor4;
        public float currentRpm;
        public bool isRunning;

        // Start is called before the first frame update
        public void Start()
        {
            SetupInstance();
        }

        public void LoadPreview(QuadConfig config)
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }
            instance = Instantiate(config.modelConfig, transform);
            // The model is tilted 20 degrees about x and turned 180 degrees about y.
            instance.transform.Rotate(20.0f, 180.0f, 0.0f);
            SetupInstance();
        }

        void SetupInstance()
        {
            motor1 = instance.motor1.GetComponent<Motor>();
            motor2 = instance.motor2.GetComponent<Motor>();
            motor3 = instance.motor3.GetComponent<Motor>();
            motor4 = instance.motor4.GetComponent<Motor>();
        }

        void Update()
        {
            if(isRunning && instance != null)
            {
                // The turn rate is currentRpm * 0.5 degrees per second, signed by the motor's
                // rotationDir. Example: 720 rpm gives 360 degrees per second.
                instance.motor1.transform.Rotate(0.0f, Time.deltaTime * (currentRpm*0.5f) * motor1.rotationDir, 0.0f);
                instance.motor2.transform.Rotate(0.0f, Time.deltaTime * (currentRpm * 0.5f) * motor2.rotationDir, 0.0f);
                instance.motor3.transform.Rotate(0.0f, Time.deltaTime * (currentRpm * 0.5f) * motor3.rotationDir, 0.0f);
                instance.motor4.transform.Rotate(0.0f, Time.deltaTime * (currentRpm * 0.5f) * motor4.rotationDir, 0.0f);
            }

        }
    }
}
