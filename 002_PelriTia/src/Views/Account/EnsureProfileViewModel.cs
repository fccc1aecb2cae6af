/*
 * Drives the profile-completion popup: on opening it closes at once with true if the current user
 * already has basic info; Done closes it with the current completion state, and Close closes it
 * without a result.
 */
using CommunityToolkit.Mvvm.Input;

namespace PelriTia.Views.Account
{
    public class EnsureProfileViewModel : AccountViewModel
    {
        public IAsyncRelayCommand CloseCommand { get; }

        public IAsyncRelayCommand DoneCommand { get; }

        /// <summary>
        /// A missing user counts as incomplete, and the profile image is required only while the
        /// disable option is off.
        /// </summary>
        bool IsUserComplete() => authenticationService.User?.HasBasicInfo(!ConfigurationService.OPTION_DISABLE_PROFILE_IMAGE) ?? false;

        async Task DoneCommandAsync()
        {
            popupService.ClosePopupAsync(Shell.Current, IsUserComplete());
        }

        internal override async Task OnAppearing()
        {
            await base.OnAppearing();
            if (IsUserComplete())
            {
                await DoneCommandAsync();
            }
        }

        public EnsureProfileViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            CloseCommand = new AsyncRelayCommand<bool>(async (result) =>
            {
                await popupService.ClosePopupAsync(Shell.Current);
            });

            DoneCommand = new AsyncRelayCommand(DoneCommandAsync);
        }
    }

}
