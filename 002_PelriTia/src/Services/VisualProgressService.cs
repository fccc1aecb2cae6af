/*
 * Holds observable UI state that views bind to: a loading counter, connectivity, data-refresh
 * status, the configured environment name and a confetti celebration flag. The constructor
 * subscribes to messenger messages that keep this state current. It also shows exceptions as
 * warning snackbars. A CelebrateMessage only marks a celebration as pending. A later call to
 * AreWeCelebrating turns IsCelebrating on for six seconds and then clears both flags.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Dispatching;
using SkiaSharp.Extended.UI.Controls;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelriTia.Services
{
    public partial class VisualProgressService : ObservableObject, IVisualProgressService
    {
        private IPopupService popupService;
        private IFirebaseConfigService configService;

        /// <summary>
        /// The source generator creates a LoadingCounter property that raises change notifications.
        /// </summary>
        [ObservableProperty]
        private int loadingCounter;

        public VisualProgressService(IPopupService _popupService, IFirebaseConfigService _configService, IStyleService _styleService)
        {
            popupService = _popupService;
            configService = _configService;

            // These handlers use the recipient parameter r rather than capturing this, which keeps
            // the registration weak.
            WeakReferenceMessenger.Default.Register<VisualProgressService, HasInternetMesssage>(this, (r, m) =>
            {
                r.HasInternet = m.Value;
            });

            WeakReferenceMessenger.Default.Register<VisualProgressService, DMSDataUpdatingMessage>(this, (r, m) =>
            {
                
                r.IsGeneratingServiceData = m;
            });

            WeakReferenceMessenger.Default.Register<VisualProgressService, ConfigUpdated>(this, (r, m) =>
            {
                // Stores the environment value from remote config in lowercase each time the
                // config is updated.
                r.Environment = configService.GetString(IFirebaseConfigService.environment).ToLower();

            });


            #region Messages
            WeakReferenceMessenger.Default.Register<VisualProgressService, PelriTia.Models.WeakReferenceMessages.ExceptionMessage>(this, (r, m) =>
            {
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Passes the raw exception message both as the text to extract from and as the
                    // fallback.
                    var message = StringHelper.ExtractJsonApiWebExceptionMessage(m.Value.Message, m.Value.Message);

                    var uiContext = Dispatcher.GetForCurrentThread();
                    // If the current thread has no dispatcher, the snackbar is not shown.
                    uiContext?.Dispatch(() =>
                        Snackbar.Make(message, actionButtonText: "OK", visualOptions: StyleService.SnackbarWarning()).Show()
                    );
                });
            });

            WeakReferenceMessenger.Default.Register<VisualProgressService, PelriTia.Models.WeakReferenceMessages.CelebrateMessage>(this, async (r, m) =>
            {
                // Only records the request. Nothing is shown until AreWeCelebrating runs.
                PendingCelebration = true;
            });
            #endregion
        }

        public bool PendingCelebration { get; private set; } = false;

        public SKConfettiSystemCollection GetConfettiSystems()
        {
            // Defines a single confetti system with a burst of 500 pieces that live 3 seconds. Its
            // colors come from resources and are null for any missing key.
            SKConfettiSystemCollection systems =
                    [
                        new()
                        {
                            Colors =
                            [
                                StyleService.GetResourceValue<Microsoft.Maui.Graphics.Color>("ColorPrimary"),
                                StyleService.GetResourceValue<Microsoft.Maui.Graphics.Color>("ColorWhite"),
                                StyleService.GetResourceValue<Microsoft.Maui.Graphics.Color>("ColorHighlight"),
                            ],
                            Emitter = SKConfettiEmitter.Burst(500),
                            Lifetime = 3.0,
                        },
                    ];

            return systems;
        }

        private CancellationTokenSource? _celebrationCts;

        /// <summary>
        /// Does nothing unless a celebration is pending. Otherwise, on the UI dispatcher, it
        /// cancels any running timer and starts a new six-second window.
        /// </summary>
        public void AreWeCelebrating()
        {
            if (PendingCelebration)
            {
#pragma warning disable CS4014
                Microsoft.Maui.Controls.Application.Current?.Dispatcher.Dispatch(async () =>
                {
                    // Cancel any existing timer
                    _celebrationCts?.Cancel();
                    _celebrationCts = new CancellationTokenSource();

                    // Setting false and yielding before setting true makes sure bindings see a
                    // real change, even if IsCelebrating was already true.
                    IsCelebrating = false;

                    // Wait for one frame 
                    await Task.Yield();

                    IsCelebrating = true;

                    try
                    {
                        // Both the normal timeout and a cancellation by a newer call leave
                        // IsCelebrating and PendingCelebration false.
                        await Task.Delay(TimeSpan.FromSeconds(6), _celebrationCts.Token);
                        IsCelebrating = false;
                        PendingCelebration = false;
                    }
                    catch (TaskCanceledException)
                    {
                        IsCelebrating = false;
                        PendingCelebration = false;
                    }
                });
#pragma warning restore CS4014
            }
        }

        [ObservablePropertyAttribute]
        private bool isCelebrating;

        [ObservablePropertyAttribute]
        private bool hasInternet;

        /// <summary>
        /// Starts as a message wrapping false, so bindings have a non-null value before any update
        /// arrives.
        /// </summary>
        [ObservablePropertyAttribute]
        private DMSDataUpdatingMessage isGeneratingServiceData = new(false);

        [ObservablePropertyAttribute]
        private string environment;
    }
}
