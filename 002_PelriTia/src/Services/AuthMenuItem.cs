/*
 * Declares a menu item that carries authentication and visibility flags.
 */
namespace PelriTia.Services
{
    public class AuthMenuItem : Microsoft.Maui.Controls.MenuItem
    {
        public bool IsAuthenticated { get; set; }
        public bool IsConfiguredToShow { get; set; } = true;
    }
}
