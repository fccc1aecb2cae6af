/*
 * Code-behind for a Border whose content is declared in XAML markup.
 */
namespace PelriTia.Views._Templates {
    public partial class RichServiceItem : Microsoft.Maui.Controls.Border {
        
        public RichServiceItem() {
            // Applies the XAML markup; without this call the declared content is never created.
            InitializeComponent();
        }
    }
}
