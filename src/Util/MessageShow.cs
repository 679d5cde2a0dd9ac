using System;
using System.Windows.Forms;
using FBReader.Core;

namespace FBReader.Util
{
    public static class MessageShow
    {
        /// <summary>
        /// Records the exception in the shared log and, unless suppressed, shows it.
        /// </summary>
        public static void ShowException(object sender, Exception ex, bool suppressMessage = false)
        {
            // The exception is logged before any box is shown, so it is kept even when the box is
            // suppressed; the sender's string form is both caption and log label, and null gives
            // an empty one.
            CoreShared.AddException(ex, Convert.ToString(sender));
            if (!suppressMessage)
                MessageBox.Show(ex.Message, Convert.ToString(sender), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowMessage(object sender, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // sender is ignored; only the other arguments reach the box.
            MessageBox.Show(message, caption, buttons, icon);
        }
    }
}
