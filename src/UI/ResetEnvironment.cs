/*
 * Reloads the current sim file when ImportWrapper manages to; otherwise it imports the default sim
 * file, or reports an error through the Notifier when no default path is found.
 */
using UnityEngine;
using EyeSim.Import;
using EyeSim.Utils;
using EyeSim.Logging;

namespace EyeSim.UI
{
    public class ResetEnvironment : MonoBehaviour
    {
        public void ResetToStart()
        {
            // Reload the current sim file first; fall back to the default one.
            if (ImportWrapper.ReloadCurrentSim())
            {
                return;
            }

            string path;
            if (ImportWrapper.TryGetDefaultSimPath(out path))
            {
                ImportWrapper.ImportSim(path, false);
            }
            else
            {
                Singleton<Notifier>.Instance.Error("Reset Environment: default.sim is missing");
            }
        }
    }
}
