using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// One parameter of a command row: its name and value.
    /// </summary>
    public class CommandParameterDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI parameterName;
        [SerializeField] private TextMeshProUGUI parameterValue;

        public void SetParameter(KeyValuePair<string, object> parameter)
        {
            parameterName.text = parameter.Key;
            parameterValue.text = string.Format(CultureInfo.InvariantCulture, "{0}", parameter.Value);
        }
    }
}
