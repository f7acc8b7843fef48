using JetBrains.Annotations;
using UnityEngine;

namespace ZentaRia.Utility
{
    /// <summary>
    /// Logs the clicks on the button it sits on, under the dialog's name and the button's name.
    /// </summary>
    public class ButtonAnalytics : MonoBehaviour
    {
        public string DialogName;
        /// <summary>
        /// The object's name when empty.
        /// </summary>
        public string ButtonName;

        public static void LogClick(string dialogName, string buttonName)
        {
            Analytics.LogButton(dialogName, buttonName);
        }

        [UsedImplicitly]
        private void OnClick()
        {
            LogClick(DialogName, string.IsNullOrEmpty(ButtonName) ? gameObject.name : ButtonName);
        }
    }
}
