/*
 * Fills a robot inspector's sensor tab from the components the robot carries: a camera section
 * only when it has a CameraController, a PSD section and visualisation toggle only when it has a
 * PSDController, and a trace toggle tied to the robot's trail.
 */
using UnityEngine;

namespace EyeSim.UI
{
    public class SensorTab : MonoBehaviour
    {
        private Robots.Robot robot;
        
        [Header("Content Sections")]
        [SerializeField]
        private CameraContent cameraContent;

        [SerializeField]
        private PSDContent psdContent;

        [Header("PSD Visualisation")]
        [SerializeField]
        private UnityEngine.UI.Toggle visualizeToggle;

        [Header("Trace")]
        [SerializeField]
        private UnityEngine.UI.Toggle traceToggle;

        public void Initialize(Robots.Robot robot)
        {
            this.robot = robot;

            if (robot.TryGetComponent(out Robots.CameraController camera))
            {
                cameraContent.Initialize(camera);
            }

            if (robot.TryGetComponent(out Robots.PSDController psd))
            {
                psdContent.Initialize(psd.Sensors);
                
                if (visualizeToggle != null)
                {
                    // One switch applies to every sensor of the controller at once.
                    visualizeToggle.onValueChanged.AddListener(on =>
                    {
                        foreach (Robots.PSDComponent sensor in psd.Sensors)
                        {
                            if (on) sensor.EnableVisualize();
                            else sensor.DisableVisualize();
                        }
                    });
                    // Set after the listener is attached, so a toggle that starts on fires it and
                    // visualisation is switched off on every sensor.
                    visualizeToggle.isOn = false;
                }
            }

            if (traceToggle != null)
            {
                // Starts at the robot's current trace state without notifying, so opening the tab
                // never switches the trail.
                traceToggle.SetIsOnWithoutNotify(robot.TraceEnabled);
                traceToggle.onValueChanged.AddListener(on =>
                {
                    if (on) robot.EnableTrail();
                    else robot.DisableTrail();
                });
            }
        }
    }
}
