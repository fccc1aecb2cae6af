#if ANDROID || IOS
using CommunityToolkit.Maui.Core;
#endif

namespace PelriTia.Views.Company
{
	public partial class ServiceUpdatesPage : ContentPage
	{
        public ServiceUpdatesPage(ServiceUpdatesViewModel vm)
		{
			InitializeComponent();
			BindingContext = vm;
		}
	}
}
