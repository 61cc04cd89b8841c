// Stand-in for the vendor's common library (Zalnonor.Common): plain messages for known errors.
namespace Zalnonor.Common.UI.Dialogs
{
    /// <summary>
    /// Errors whose message starts with a known text get a plain message box in place of the full
    /// exception dialog. This program knows no such text, so every error gets the full dialog.
    /// </summary>
    public static class CustomErrorMessage
    {
        /// <summary>Shows the custom text of the message if it has one; true when shown.</summary>
        public static bool ShowIfNeeded(string message)
        {
            return false;
        }
    }
}
