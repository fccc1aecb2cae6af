/*
 * Gives bookings screens a shared view-model base whose appearing and disappearing hooks finish at
 * once without doing any work.
 */
using System;
using System.Threading.Tasks;

namespace PelriTia.Views.Bookings
{
    public class BaseBookingsViewModel : BaseViewModel
    {
        public BaseBookingsViewModel(IServiceProvider serviceProvider) : base (serviceProvider)
        {
           
        }

        /// <summary>
        /// Both overrides are no-ops that subclasses inherit.
        /// </summary>
        internal override async Task OnAppearing()
        {
            await Task.CompletedTask;
        }

        internal override async Task OnDisappearing()
        {
            await Task.CompletedTask;
        }
    }
}
