// Stand-in for the vendor's common library (Zalnonor.Common): plain messages for known errors.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalnonor.Common.UI.Dialogs
{
    /// <summary>
    /// Errors whose message starts with a known text get a plain message box in place of the full
    /// exception dialog. The table starts empty; a program adds its own entries.
    /// </summary>
    public static class CustomErrorMessage
    {
        /// <summary>Start of an error message, and the text shown for it.</summary>
        public static readonly Dictionary<string, string> Messages = new Dictionary<string, string>();

        /// <summary>Shows the custom text of the message if it has one; true when shown.</summary>
        public static bool ShowIfNeeded(string message)
        {
            if (message == null)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> entry in Messages)
            {
                if (message.StartsWith(entry.Key, StringComparison.Ordinal))
                {
                    OcMessageBox.Show(Form.ActiveForm, entry.Value, Application.ProductName, OcMessageBoxButtons.OK, OcMessageBoxIcon.Error);
                    return true;
                }
            }
            return false;
        }
    }
}
