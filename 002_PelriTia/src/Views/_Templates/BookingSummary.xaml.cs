/*
 * A .NET MAUI content view that shows one booking's departure and arrival times, origin and
 * destination names with their localities, and its intermediate stops. The time and place values
 * are one-way bindable properties that the XAML layout reads by name. Stops also drives a derived
 * count and a show/hide flag for the stop list. When a new Stops list is assigned, the callback
 * refreshes StopsCount and opens the list if it holds exactly one entry; after that, ToggleStops
 * flips the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.Views._Templates
{
    public partial class BookingSummary : ContentView
    {
        public static readonly BindableProperty DepartureTimeProperty =
            BindableProperty.Create(nameof(DepartureTime), typeof(DateTime), typeof(BookingSummary), null, BindingMode.OneWay);

        public static readonly BindableProperty ArrivalTimeProperty =
            BindableProperty.Create(nameof(ArrivalTime), typeof(DateTime), typeof(BookingSummary), null, BindingMode.OneWay);

        public static readonly BindableProperty OriginNameProperty =
            BindableProperty.Create(nameof(OriginName), typeof(string), typeof(BookingSummary), null, BindingMode.OneWay);

        public static readonly BindableProperty OriginLocalityProperty =
            BindableProperty.Create(nameof(OriginLocality), typeof(string), typeof(BookingSummary), null, BindingMode.OneWay);

        public static readonly BindableProperty DestinationNameProperty =
            BindableProperty.Create(nameof(DestinationName), typeof(string), typeof(BookingSummary), null, BindingMode.OneWay);

        public static readonly BindableProperty DestinationLocalityProperty =
            BindableProperty.Create(nameof(DestinationLocality), typeof(string), typeof(BookingSummary), null, BindingMode.OneWay);

        /// <summary>
        /// Unlike the other properties, Stops registers OnStopsChanged, so StopsCount and ShowStops
        /// follow it when a new list is assigned.
        /// </summary>
        public static readonly BindableProperty StopsProperty =
            BindableProperty.Create(nameof(Stops), typeof(List<BookingLocation>), typeof(BookingSummary), null, BindingMode.OneWay, propertyChanged: OnStopsChanged);

        /// <summary>
        /// Plain field behind ShowStops rather than a bindable property, so the setter has to raise
        /// change notification itself.
        /// </summary>
        private bool _ShowStops;

        public DateTime DepartureTime
        {
            get => (DateTime)GetValue(DepartureTimeProperty);
            set => SetValue(DepartureTimeProperty, value);
        }

        public DateTime ArrivalTime
        {
            get => (DateTime)GetValue(ArrivalTimeProperty);
            set => SetValue(ArrivalTimeProperty, value);
        }

        public string OriginName
        {
            get => (string)GetValue(OriginNameProperty);
            set => SetValue(OriginNameProperty, value);
        }

        public string OriginLocality
        {
            get => (string)GetValue(OriginLocalityProperty);
            set => SetValue(OriginLocalityProperty, value);
        }

        public string DestinationName
        {
            get => (string)GetValue(DestinationNameProperty);
            set => SetValue(DestinationNameProperty, value);
        }

        public string DestinationLocality
        {
            get => (string)GetValue(DestinationLocalityProperty);
            set => SetValue(DestinationLocalityProperty, value);
        }

        public List<BookingLocation> Stops
        {
            get => (List<BookingLocation>)GetValue(StopsProperty);
            set => SetValue(StopsProperty, value);
        }

        /// <summary>
        /// Runs when Stops receives a different value; adding items to the same list does not run
        /// it. A list with exactly one stop turns ShowStops on, while null, empty or longer lists
        /// leave the flag as it was: going from one stop to three keeps the list open. StopsCount
        /// stores nothing, so its change is announced here for bindings to read it again.
        /// </summary>
        private static void OnStopsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var summary = (BookingSummary)bindable;
            var value = newValue as List<BookingLocation>;
            if (value != null && value.Count() == 1)
            {
                summary.ShowStops = true;
            }
            summary.OnPropertyChanged(nameof(StopsCount));
        }

        public bool ShowStops
        {
            get => _ShowStops;
            set
            {
                _ShowStops = value;
                OnPropertyChanged(nameof(ShowStops));
            }
        }

        /// <summary>
        /// Computed from Stops on each read: null gives 0, otherwise the list's count, so three
        /// locations give 3.
        /// </summary>
        public int StopsCount
        {
            get
            {
                if (Stops == null)
                {
                    return 0;
                }
                return Stops.Count();
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. Running it inverts ShowStops, and that
        /// setter notifies the bindings.
        /// </summary>
        public ICommand ToggleStops => new Command(() =>
        {
            ShowStops = !ShowStops;
        });

        /// <summary>
        /// InitializeComponent loads the XAML layout along with its bindings to the properties
        /// above.
        /// </summary>
        public BookingSummary()
        {
            InitializeComponent();
        }
    }
}
