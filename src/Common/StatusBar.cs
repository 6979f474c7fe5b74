/*
 * Rebuilds a label from the current store name, appending the user's first and last name after a
 * separator when a user is set.
 */
using EltaLix.Configuration;

namespace EltaLix.Common;
public static class StatusBar
{
    public static void SetStatusBar(Label label)
    {
        if (label.Text != "")
        {
            label.Text = "";
        }

        if (Config.Store != null)
        {
            label.Text += Config.Store.Name;
        }
        if (Config.CurrentUser != null)
        {
            label.Text += " | " + Config.CurrentUser.FirstName + " " + Config.CurrentUser.LastName;
        }
    }
}
