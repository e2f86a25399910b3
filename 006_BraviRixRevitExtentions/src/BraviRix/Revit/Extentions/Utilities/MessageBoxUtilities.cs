using System;
using System.Windows.Forms;

namespace BraviRix.Revit.Extentions.Utilities
{
    public static class MessageBoxUtilities
    {
        public static void ShowText(string text, MessageBoxIcon icon)
        {
            ShowMessage1(text, icon, false, false);
        }

        /// <summary>
        /// Shows the message with the product's caption, over other windows when topMost is set;
        /// a modeless box does not wait to be closed.
        /// </summary>
        public static void ShowMessage1(string message, MessageBoxIcon icon, bool topMost, bool modeless)
        {
            Console.WriteLine("[Message] " + message);
            string caption = BraviRix.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName();
            if (modeless)
            {
                new Form { Text = caption, TopMost = topMost, Controls = { new Label { Text = message, Dock = DockStyle.Fill } } }.Show();
                return;
            }
            using (var owner = new Form { TopMost = topMost })
            {
                MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, icon);
            }
        }
    }
}
