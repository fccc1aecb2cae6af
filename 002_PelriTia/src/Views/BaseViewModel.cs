/*
 * Holds state shared by page view models. The CommunityToolkit source generator turns each
 * [ObservableProperty] field into a public property that raises change notifications.
 * handleOnPropertyChanged reacts to SignalRConnection events by switching the taxi status, label
 * and image between moving and waiting.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Data.Maui_models;
using PelriTia.Data.Serializeur_Json;
using PelriTia.Services;
using PelriTia.VoiceCommands;
using SkiaSharp.Extended.UI.Controls;
using System;
using System.Net.Http.Json;

namespace PelriTia.Views
{
    public partial class BaseViewModel
    {
        public bool FirstNavigate;
        public INavigationService? navigationService;
      

        /// <summary>
        /// Changing PageName also raises PropertyChanged for PageSearchName, which only mirrors it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(PageSearchName))]
        private string pageName = string.Empty;

        public string PageSearchName => PageName;

        [ObservableProperty] private bool isLoading;
        [ObservableProperty] private bool isCelebrating;
        [ObservableProperty] private bool isProcessing;
        [ObservableProperty] private bool isEnabled = true;
        [ObservableProperty] private bool isCongratsVisible;
        [ObservableProperty] private bool isError;
        [ObservableProperty] private bool isStarRating;
        [ObservableProperty] private bool isValidTip;
        [ObservableProperty] private bool isTicket;
        [ObservableProperty] private bool isRebook;

        [ObservableProperty] private SKConfettiSystemCollection? confettiSystems;

        [ObservableProperty] private string congratsMessage = "";
        [ObservableProperty] private string dotNetPosted = string.Empty;
        [ObservableProperty] private string errorMessage = "";

        /// <summary>
        /// These timestamps are set once, when the instance is created. Targetedtime converts
        /// UtcNow to local time, which is the same instant as DateTime.Now.
        /// </summary>
        [ObservableProperty] private DateTime now = DateTime.Now.ToLocalTime();
        [ObservableProperty] private DateTime lastDispatchTime = DateTime.Now.ToLocalTime();
        [ObservableProperty] private DateTime targetedtime = DateTime.UtcNow.ToLocalTime();
        [ObservableProperty] private DateTime satisfactionAskedTime = DateTime.Now;

        public SignalRConnection? signalR;
        public NornevelConnect? nornevelConnect;

        public void handleOnPropertyChanged(object? sender, ChangedProperty e)
        {
            SignalRConnection? src = sender as SignalRConnection;
            // Events from any other sender type, or for any property other than IsStarted, are
            // ignored.
            if (src == null || e.PackgeName != "IsStarted")
            {
                return;
            }
            // NewValue is turned into text before parsing, so a boxed true and the string "True"
            // both count as started. False, null or unparsable values all fall into the waiting
            // branch.
            if (bool.TryParse(e.NewValue?.ToString(), out bool starting) && starting)
            {
                IsStarted = true;
                TaxiStatus = "Roule";
                TaxiStatusImage = "taximoving.png";
            }
            else
            {
                IsStarted = false;
                TaxiStatus = "Attends";
                TaxiStatusImage = "waitingtaxi.png";
            }
        }
    }
}
