/*
 * Wraps Windows Forms message boxes for simple notices and yes/no confirmations.
 */
using System.Windows.Forms;

using gc_commons.Common;


namespace iHelp {
    public delegate void UnitBusyCallBack();

    public class Utils {

        /// <summary>
        /// Shows an OK box with an error icon when isError is set, and a warning icon otherwise.
        /// </summary>
        public static void ShowMessage(string Message, string Title, bool isError = false) {
            MessageBox.Show(Message, Title, MessageBoxButtons.OK, isError ? MessageBoxIcon.Error : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns true only when the user picks Yes.
        /// </summary>
        public static bool ShowConfirmMessage(string Message, string Title) {
            return DialogResult.Yes == MessageBox.Show(Message, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }

    }
}
