/*
 * Builds the ticket page: it stores the injected services, sets the page's view model as
 * BindingContext, creates a map in code and assigns item and group templates to the page's
 * collection views. The templates are lambdas that build each ticket card from labels, borders and
 * grids at the moment an item is shown. The list and detail cards both place
 * `_myTicketsService.CalculatioButtonCancellation` into the card, style it, and pick its action
 * and text from a BookingOptions flag. After the templates, context menus and tap gestures are
 * attached, and saved list state plus a value passed through the memory cache are read. Any
 * exception during construction is reported and rethrown.
 */
using Microsoft.Extensions.Caching.Memory;
using MR.Gestures;
using PassengerApp.Services.UI.Page;
using PelriTia.API.Tickets;
using PelriTia.Const;
using PelriTia.Diagnostics;
using PelriTia.Models;
using PelriTia.ViewModels.Booking;
using PelriTia.ViewModels.Tickets;
using PelriTia.Services.Tickets;
using PelriTia.Services.Common;
using PelriTia.Views.Tickets.ViewModels;
using PelriTia.Services.UI.Page;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using PelriTia.Extensions;
using PelriTia.Resources.StringResources;
using PelriTia.Configuration;
using Microsoft.Extensions.Options;
using PelriTia.Services.MapContext;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace PelriTia.Views.Tickets;

/// <summary>
/// Код-бихайнд страницы моих билетов(бронирований)
/// </summary>
public partial class MyTicketsPage : ContentPage
{
    private readonly IMyTicketsApi _api;
    private readonly IMessageService _messageService;
    private readonly IMyTicketsService _servicesTickets;
    /// <summary>
    /// Read only in the constructor: once for the saved list state and once for the coverage-area
    /// value handed over through the cache.
    /// </summary>
    private readonly IMemoryCache _memoryCache;
    private readonly ILocationService _locationService;
    /// <summary>
    /// The service the card templates use: its shared button is placed in every card, it opens
    /// details or cancels a ticket, and it receives the last built card through CurrentView.
    /// </summary>
    private readonly IMyTicketsService _myTicketsService;
    /// <summary>
    /// Attaches the ticket and ticket-details context menus to the collection views once their item
    /// templates are set.
    /// </summary>
    private readonly IUIPageService _uIPageService;
    private readonly IStationsService _stationsService;
    private readonly IMapStateCollector _mapStateCollector;
    private readonly IDefaultLocationProvider _defaultLocation;
    /// <summary>
    /// DefaultLatitude and DefaultLongitude from these options give the map's starting center.
    /// </summary>
    private readonly IOptions<ApplicationOptions> _applicationOptions;
    /// <summary>
    /// Its UsingPublicBookingAndROMTicketsInTELDEROMobile flag decides whether the card button
    /// opens details or cancels the ticket.
    /// </summary>
    private readonly IOptions<BookingOptions> _bookingOptions;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="api">Сервис работы с api моих билетов</param>
    /// <param name="messageService">Сервис работы со всплывающими сообщениями</param>
    /// <param name="servicesTickets">Сервис для работы с калькуляцей и открытия деталей моих билетов</param>
    /// <param name="viewModel">Вьюмодель для страницы</param>
    /// <param name="locationService">Сервис геолокации</param>
    /// <param name="memoryCache">Хэширование данных</param>
    public MyTicketsPage(IMyTicketsApi api, IMessageService messageService, IMyTicketsService servicesTickets, ILocationService locationService,
        MyTicketsPageViewModel viewModel, IMemoryCache memoryCache, IMyTicketsService myTicketsService,
        IUIPageService uIPageService, IStationsService stationsService, IMapStateCollector mapStateCollector, IDefaultLocationProvider defaultLocation,
        IOptions<ApplicationOptions> applicationOptions, IOptions<BookingOptions> bookingOptions)
    {
        // The whole setup runs inside the try so a failure in any step is reported to
        // CrashesService before the exception leaves the constructor.
        try
        {
            // Must run first: the named controls used below, such as collectionView and
            // groupedCollectionViewDetail, are created by InitializeComponent, so touching them
            // earlier would fail.
            InitializeComponent();
            _api = api;
            _messageService = messageService;
            _servicesTickets = servicesTickets;
            // The page binds to the injected view model, while each card grid built below gets the
            // tickets service as its own BindingContext.
            this.BindingContext = viewModel;
            _memoryCache = memoryCache;
            _locationService = locationService;
            _myTicketsService = myTicketsService;
            _uIPageService = uIPageService;
            _stationsService = stationsService;
            _mapStateCollector = mapStateCollector;
            _defaultLocation = defaultLocation;
            _applicationOptions = applicationOptions;
            _bookingOptions = bookingOptions;
            // The starting span is 0.04 degrees of latitude and of longitude around the default
            // coordinates from the application options.
            mapFindStation = new Map(new MapSpan(new Location(_applicationOptions.Value.DefaultLatitude, _applicationOptions.Value.DefaultLongitude), 0.04, 0.04))
            {
                // Resource lookups by key throw when the key is missing, so "Primary" and the
                // other keys used below must exist in the application resources.
                BackgroundColor = (Color)Application.Current.Resources["Primary"]
            };
            // Runs on every size change and redraws the overlay from the current VisibleRegion, so
            // it follows the visible area after a resize.
            mapFindStation.SizeChanged += (x, y) =>
            {
                var map = (Map)x;
                // Fixed factor in the band-height formula below; raising it makes the band taller
                // in proportion.
                var scale = 160;
                // Clearing first keeps exactly one polygon on the map; without it every resize
                // would stack another polygon over the old ones.
                map.MapElements.Clear();
                // Left edge of the visible area: with a center longitude of 30.00 and
                // LongitudeDegrees of 0.04 this gives 29.98, and the east edge used below is
                // 30.02.
                var west = map.VisibleRegion.Center.Longitude - map.VisibleRegion.LongitudeDegrees / 2;
                // Half the band's height, proportional to the visible width: 0.0004 / 80 is
                // 0.000005, times 160 is 0.0008, so a width of 0.04 degrees gives 0.000032
                // degrees.
                var radius = 0.0004 / 80 * scale * map.VisibleRegion.LongitudeDegrees;
                // Corners go bottom-left, top-left, top-right, bottom-right, so the polygon is a
                // thin horizontal band spanning the full visible width and centered on the visible
                // latitude.
                var points = new List<Location>
                {
                    new Location(map.VisibleRegion.Center.Latitude - radius, west),
                    new Location(map.VisibleRegion.Center.Latitude + radius, west),
                    new Location(map.VisibleRegion.Center.Latitude + radius, west + map.VisibleRegion.LongitudeDegrees),
                    new Location(map.VisibleRegion.Center.Latitude - radius, west + map.VisibleRegion.LongitudeDegrees)
                };

                // The band is outlined with a 1-unit DarkBlue stroke and filled with the White
                // resource color.
                var path = new Microsoft.Maui.Controls.Maps.Polygon()
                {
                    StrokeColor = (Color)Application.Current.Resources["DarkBlue"],
                    StrokeThickness = 1,
                    FillColor = (Color)Application.Current.Resources["White"]
                };
                // Points are added to Geopath in list order, which fixes the order the polygon's
                // edges are drawn in.
                foreach (var point in points)
                    path.Geopath.Add(point);

                map.MapElements.Add(path);
            };

            #region DataTemplate

            // Each collection view gets its own result from a separate CreateEmprtyView call, so
            // no single empty-state view instance is shared between two controls.
            collectionViewDetail.EmptyView = CreateEmprtyView();
            collectionView.EmptyView = CreateEmprtyView();
            collectionViewForRevision.EmptyView = CreateEmprtyView();
            collectionViewForRevisionDetail.EmptyView = CreateEmprtyView();


            // For the list, the status part of a group header comes from CreateLabelTimeLine,
            // using only IsColorRed and Time of the StatusTime.
            Func<StatusTime, View> viewStaus = (StatusTime status) => { return CreateLabelTimeLine(status.IsColorRed, status.Time); };
            // CreateTiketItemTemplate takes the status builder as a parameter, so the list and
            // detail group headers share one template and differ only in this view.
            groupedCollectionView.GroupItemTemplate = CreateTiketItemTemplate(viewStaus);

            // Builds the detail-page status as one right-aligned label, 124 wide, made of three
            // spans: a title, the date and the time.
            Func<StatusTime, View> viewStausDetailPage = (StatusTime status) =>
            {
                var spanCollection = new List<Span>();
                // IsColorRed picks the title: true gives StatusTimeTitle_Departure and false gives
                // StatusTimeTitle_Arrival; both are in regular 12-size text, while date and time
                // are in medium 14-size text.
                spanCollection.Add(new Span() { Text = status.IsColorRed ? AppResources.StatusTimeTitle_Departure : AppResources.StatusTimeTitle_Arrival, FontFamily = "RobotoRegular", FontSize = 12, TextColor = (Color)Application.Current.Resources["DarkGray"] });
                // Custom formats "dd.MM.yyyy" and "HH:mm" give a two-digit day and month,
                // four-digit year, and a 24-hour clock.
                spanCollection.Add(new Span() { Text = status.Time.ToString("dd.MM.yyyy"), FontFamily = "RobotoMedium", FontSize = 14, TextColor = (Color)Application.Current.Resources["DarkGray"] });
                spanCollection.Add(new Span() { Text = status.Time.ToString("HH:mm"), FontFamily = "RobotoMedium", FontSize = 14, TextColor = (Color)Application.Current.Resources["DarkGray"] });
                var formattedString = new FormattedString();
                foreach (var span in spanCollection)
                    formattedString.Spans.Add(span);
                var label = new Label { Margin = new Thickness(0, 3.7, 8.5, 9.4), HorizontalTextAlignment = TextAlignment.End, WidthRequest = 124 };
                label.FormattedText = formattedString;
                return label;
            };
            // Same template builder as the list, but with the three-span status label above.
            groupedCollectionViewDetail.GroupItemTemplate = CreateTiketItemTemplate(viewStausDetailPage);

            // List card for one booked ticket: row 0 holds the number with the ticket type and the
            // departure time, row 1 the state tag, row 2 the from and to stations, row 3 the
            // price, and row 4 the service's button.
            Func<MyTicketVM, View> viewContent = (MyTicketVM vm) =>
            {
                // LineHeight is a multiple of the font size; the f suffix forces float division,
                // so 24 / 16f is 1.5, where integer division would give 1.
                var labelNumberTicket = new Label { Margin = new Thickness(0, 16.4, 8, 0), FontFamily = "IbmMedium", FontSize = 16, LineHeight = 24 / 16f };
                var spanCollection = new List<Span>();
                // The number is gray and the ticket type dark blue; the leading space in the
                // second span separates them, so a NumberTicket of 123 reads "№ 123" followed by
                // the type.
                spanCollection.Add(new Span() { Text = $"№ {vm.NumberTicket}", TextColor = (Color)Application.Current.Resources["SmallGray"] });
                spanCollection.Add(new Span() { Text = $" {vm.ResourceTicketType}", TextColor = (Color)Application.Current.Resources["DarkBlue"] });
                var formattedStringNumberTicket = new FormattedString();
                foreach (var span in spanCollection)
                    formattedStringNumberTicket.Spans.Add(span);
                labelNumberTicket.FormattedText = formattedStringNumberTicket;

                // The left margin of 24.5 separates the time from the ticket number in the next
                // column.
                var labelDateTime = new Label { Margin = new Thickness(24.5, 16.4, 0, 0), FontFamily = "IbmMedium", FontSize = 16, LineHeight = 24 / 16f };
                var spanCollectionTwo = new List<Span>();
                // Nullable .Value throws InvalidOperationException when DispatchTimescheduled has
                // no value, so each ticket shown with this template needs a scheduled dispatch
                // time.
                spanCollectionTwo.Add(new Span() { Text = $" {vm.DispatchTimescheduled.Value:dd.MM.yyyy HH:mm}" });

                var formattedStringDateTime = new FormattedString();
                foreach (var span in spanCollectionTwo)
                    formattedStringDateTime.Spans.Add(span);
                labelDateTime.FormattedText = formattedStringDateTime;
                // 16 / 12f is about 1.33, which gives a 16-unit line for the 12-size station
                // names.
                var labelFrom = new Label { Margin = new Thickness(0, 0, 0, 8), FontFamily = "IbmRegular", FontSize = 12, LineHeight = 16 / 12f };
                var spanCollectionThree = new List<Span>();
                spanCollectionThree.Add(new Span() { Text = vm.FromStationName, TextColor = (Color)Application.Current.Resources["DarkGray"] });

                var formattedStringFrom = new FormattedString();
                foreach (var span in spanCollectionThree)
                    formattedStringFrom.Spans.Add(span);
                labelFrom.FormattedText = formattedStringFrom;
                // The image source comes from the view model, so each ticket picks its own
                // destination icon.
                var imagePlaceTo = new Image
                {
                    Margin = new Thickness(4, 0, 8, 0),
                    Source = vm.IconGeolocation,
                    Aspect = Aspect.AspectFill
                };
                var labelTo = new Label { Margin = new Thickness(0, 0, 0, 8), FontFamily = "IbmRegular", FontSize = 12, LineHeight = 16 / 12f };
                var spanCollectionFoor = new List<Span>();
                spanCollectionFoor.Add(new Span() { Text = vm.ToStationName, TextColor = (Color)Application.Current.Resources["DarkGray"] });

                var formattedStringTo = new FormattedString();
                foreach (var span in spanCollectionFoor)
                    formattedStringTo.Spans.Add(span);
                labelTo.FormattedText = formattedStringTo;
                // The state label sits inside a TagWithDimensions whose DistanceFill and Strtoke
                // come from the BottomLeftTopRight and DarkerGray resources.
                var labelTag = new TagWithDimensions { DistanceFill = (Thickness)Application.Current.Resources["BottomLeftTopRight"], Strtoke = (Color)Application.Current.Resources["DarkerGray"] };
                var labelTagitem = new Label { Margin = new Thickness(4, 0), FontFamily = "IbmRegular", FontSize = 12, LineHeight = 16 / 12f };
                var spanCollectionFive = new List<Span>();
                // The state text comes straight from vm.State with no color set, so it uses the
                // label's default text color.
                spanCollectionFive.Add(new Span() { Text = vm.State });

                var formattedStringLabelTagitem = new FormattedString();
                foreach (var span in spanCollectionFive)
                    formattedStringLabelTagitem.Spans.Add(span);
                labelTagitem.FormattedText = formattedStringLabelTagitem;

                labelTag.Content = labelTagitem;

                // The tag's border has 3-unit rounded corners and a transparent stroke, and it is
                // held to 16 units of height and aligned to the start so it hugs its text.
                var borderTag = new Border
                {
                    StrokeShape = new Rectangle
                    {
                        RadiusX = 3,
                        RadiusY = 3,
                        Aspect = Stretch.Fill,
                        HeightRequest = 16,

                    },
                    Stroke = (Color)Application.Current.Resources["Transparent"],
                    Content = labelTag,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 8, 12),
                    Padding = new Thickness(4, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 16

                };

                // Two-row grid for the route: the 10-wide first column holds the icons and the
                // star column holds the station names.
                var gridFromTo = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 8),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 10 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // Children.Add with no position puts the grey circle at column 0, row 0, beside
                // the departure station.
                gridFromTo.Children.Add(new Image
                {
                    Margin = new Thickness(4, 0, 8, 0),
                    Source = "greycircle.png",
                    WidthRequest = 10,
                    HeightRequest = 10,
                    Aspect = Aspect.AspectFill
                });

                // The Grid.Add helper takes column before row, so this is column 1, row 0.
                gridFromTo.Add(labelFrom, 1, 0);

                // Destination icon at column 0, row 1, and its name at column 1, row 1 just below.
                gridFromTo.Add(new Border
                {
                    Margin = new Thickness(0, 0, 0, 8),
                    Content = imagePlaceTo
                }, 0, 1);

                gridFromTo.Add(new Border
                {
                    Content = labelTo
                }, 1, 1);

                // 26 / 18f is about 1.44, so the 18-size price gets a 26-unit line.
                var labelPrice = new Label { Margin = new Thickness(0, 0, 0, 12), FontFamily = "IbmMedium", FontSize = 18, LineHeight = 26 / 18f };
                var spanCollectionSix = new List<Span>();
                spanCollectionSix.Add(new Span() { Text = $"Стоимость:  ", TextColor = (Color)Application.Current.Resources["SmallGray"] });
                // Total is cast to double before ToPriceView, which formats it as the price text
                // after the gray caption.
                spanCollectionSix.Add(new Span() { Text = $"{((double)vm.Total).ToPriceView()}" });
                var formattedSpanCollectionSix = new FormattedString();
                foreach (var span in spanCollectionSix)
                    formattedSpanCollectionSix.Spans.Add(span);
                labelPrice.FormattedText = formattedSpanCollectionSix;



                #region Стили для кнопки
                // Normal state: outlined button with a 1-unit CornflowerBlue border, a
                // LightPrimaryColor background and DarkBlue text.
                var style = new VisualState
                {
                    Name = VisualStateManager.CommonStates.Normal,
                    Setters =
                    {
                        new Setter{ Property = Button.FontFamilyProperty ,Value = "IbmMedium"},
                        new Setter{ Property = Button.BackgroundColorProperty ,Value =(Color)Application.Current.Resources["LightPrimaryColor"]},
                        new Setter{ Property = Button.TextColorProperty ,Value = (Color)Application.Current.Resources["DarkBlue"]},
                        new Setter{ Property = Button.BorderWidthProperty ,Value = 1},
                        new Setter{ Property = Button.BorderColorProperty ,Value = (Color)Application.Current.Resources["CornflowerBlue"]}
                    }
                };

                // Disabled state: gray text and background with no border, shown when the
                // IsEnabled set below is false.
                var styleStateN = new VisualState
                {
                    Name = VisualStateManager.CommonStates.Disabled,
                    Setters =
                    {
                        new Setter{ Property = Button.TextColorProperty ,Value = (Color)Application.Current.Resources[Constants.Colors.LightGray1Key]},
                        new Setter{ Property = Button.BackgroundColorProperty ,Value = (Color)Application.Current.Resources[Constants.Colors.LightGray3Key]},
                        new Setter{ Property = Button.BorderWidthProperty ,Value = 0}
                    }
                };
                #endregion
                // Opens the details page for this card's ticket; it is attached to the button only
                // when the flag below is set.
                var eventHandlerDetailTicket = new EventHandler
                    (async (s, e) => await _myTicketsService.OpenTicketDetails(vm));
                // Both visual states are grouped under CommonStates so the VisualStateManager
                // switches between them as IsEnabled changes.
                VisualStateManager.SetVisualStateGroups(_myTicketsService.CalculatioButtonCancellation, new VisualStateGroupList() { new VisualStateGroup { Name = nameof(VisualStateManager.CommonStates), States = { style, styleStateN } } });
                // With the flag set the button becomes "Детали", opens details and is enabled by
                // AvailHt; otherwise it becomes "Аннулировать", cancels the ticket and is enabled
                // by IsCancellationEnabled.
                if (((BookingOptions)_bookingOptions.Value).UsingPublicBookingAndROMTicketsInTELDEROMobile)
                {
                    _myTicketsService.CalculatioButtonCancellation.Clicked += eventHandlerDetailTicket;
                    _myTicketsService.CalculatioButtonCancellation.IsEnabled = vm.AvailHt;
                    _myTicketsService.CalculatioButtonCancellation.Text = "Детали";
                }
                else
                {
                    // The lambda captures this card's vm, so a click cancels that particular
                    // ticket.
                    _myTicketsService.CalculatioButtonCancellation.Clicked += (s, e) => _myTicketsService.CancelTicket(vm);
                    _myTicketsService.CalculatioButtonCancellation.IsEnabled = vm.IsCancellationEnabled;
                    _myTicketsService.CalculatioButtonCancellation.Text = "Аннулировать";
                }

                // Rows 0, 1 and 3 size to content, row 2 is fixed at 88 for the route and row 4 is
                // fixed at 58 for the button; the star column takes the content and the auto
                // column holds the time.
                var gr = new Grid
                {
                    Margin = (Thickness)Application.Current.Resources["LeftRight12"],
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 88 },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(58) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                // With no position given, the ticket number goes to column 0, row 0, left of the
                // time added next.
                gr.Children.Add(labelNumberTicket);
                gr.Add(labelDateTime, 1, 0);
                gr.Add(borderTag, 0, 1);
                gr.Add(gridFromTo, 0, 2);
                gr.Add(labelPrice, 0, 3);
                // The service's button goes in the last, 58-high row under the price.
                gr.Add(_myTicketsService.CalculatioButtonCancellation, 0, 4);
                // The service keeps a reference to the card built last, overwriting the previous
                // one each time a card is created.
                _myTicketsService.CurrentView = gr;
                // Bindings inside this card resolve against the tickets service.
                gr.BindingContext = _myTicketsService;
                return gr;
            };

            // CreateBookedTiketDataTemplate wraps the builder so a card is created for each
            // MyTicketVM the collection shows.
            collectionView.ItemTemplate = CreateBookedTiketDataTemplate(viewContent);
            // The revision list reuses the same template object, so its cards look and behave like
            // the main list's cards.
            collectionViewForRevision.ItemTemplate = collectionView.ItemTemplate;

            // Detail card: row 0 has the text and date, row 1 the state, row 2 the route and row 3
            // the service's button, all rows sized to content.
            Func<MyTicketVM, View> viewContentDetails = (MyTicketVM ticket) =>
            {
                // The heading labels come from CreateTextAndDateLabel and CreateDateLabel, laid
                // out side by side and filling the width.
                var textAndDate = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                      CreateTextAndDateLabel(ticket),
                      CreateDateLabel(ticket)
                    }
                };

                var fromTo = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                      CreateFromLabel(ticket)
                    }
                };
                // The 18.5 left margin sets where the destination icon sits inside its border.
                var imageTo = new Image
                {
                    Margin = new Thickness(18.5, 0, 8, 0),
                    Source = ticket.IconGeolocation,
                    Aspect = Aspect.AspectFill
                };
                // The line height comes from the ticket's LineHeight12_16 value instead of the
                // fixed ratios used in the list card.
                var labelTo = new Label { Margin = new Thickness(0, 0, 0, 8), LineHeight = ticket.LineHeight12_16, FontFamily = "IbmRegular", FontSize = 12 };
                var spanCollection = new List<Span>();
                spanCollection.Add(new Span() { Text = ticket.ToStationName, TextColor = (Color)Application.Current.Resources["DarkGray"] });
                var formattedString = new FormattedString();
                foreach (var span in spanCollection)
                    formattedString.Spans.Add(span);
                labelTo.FormattedText = formattedString;

                // The icon's border is transparent, limited to 16 units of height, and uses the
                // BottomMargin12 resource margin.
                var borderTo = new Border
                {
                    Stroke = (Color)Application.Current.Resources["Transparent"],
                    StrokeShape = new Rectangle() { HeightRequest = 16 },
                    Margin = (Thickness)Application.Current.Resources["BottomMargin12"],
                    Content = imageTo,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };

                // Shows ticket.State with 8-unit side margins and a 12-unit bottom margin.
                var backgroungLabel = new Label
                {
                    Margin = new Thickness(8, 0, 8, 12),
                    FontSize = 12,
                    FontFamily = "IbmRegular",
                    LineHeight = ticket.LineHeight12_16
                };
                var colleciton = new List<Span>();
                colleciton.Add(new Span() { Text = ticket.State });
                var formattedStringFrom = new FormattedString();
                foreach (var span in colleciton)
                    formattedStringFrom.Spans.Add(span);
                backgroungLabel.FormattedText = formattedStringFrom;


                // Unlike the list card's tag, this state border stretches across the cell and gets
                // no own stroke color besides transparent.
                var backgroundBorder = new Border
                {
                    Stroke = (Color)Application.Current.Resources["Transparent"],
                    HorizontalOptions = LayoutOptions.Fill,
                    Content = backgroungLabel,
                    StrokeShape = new Rectangle
                    {
                        RadiusX = 3,
                        RadiusY = 3,
                        Aspect = Stretch.Fill,
                        HeightRequest = 16
                    },
                    Margin = new Thickness(0, 0, 8, 0),
                    Padding = new Thickness(4, 0)
                };
                // Same two-by-two layout as the list route: the icons are in the 10-wide column
                // and the station names in the star column.
                var gridStackTo = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 8),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 10 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // The blue small circle marks the departure row at column 0, row 0.
                gridStackTo.Children.Add(new Image
                {
                    Margin = new Thickness(4, 0, 8, 0),
                    Source = "circlebluesmall.png",
                    WidthRequest = 10,
                    HeightRequest = 10,
                    Aspect = Aspect.AspectFill
                });

                // The departure row built by CreateFromLabel goes to column 1, row 0, and the
                // destination icon and name follow in row 1.
                gridStackTo.Add(new Border
                {
                    Stroke = (Color)Application.Current.Resources["Transparent"],
                    Content = fromTo
                }, 1, 0);

                gridStackTo.Add(borderTo, 0, 1);
                gridStackTo.Add(new Border
                {
                    Stroke = (Color)Application.Current.Resources["Transparent"],
                    Content = labelTo
                }, 1, 1);

                #region стили для кнопки детализации
                // Same normal and disabled looks as the list card button, so both lists style the
                // service's button alike.
                var style = new VisualState
                {
                    Name = VisualStateManager.CommonStates.Normal,
                    Setters =
                    {
                        new Setter{ Property = Button.FontFamilyProperty ,Value = "IbmMedium"},
                        new Setter{ Property = Button.BackgroundColorProperty ,Value =(Color)Application.Current.Resources["LightPrimaryColor"]},
                        new Setter{ Property = Button.TextColorProperty ,Value = (Color)Application.Current.Resources["DarkBlue"]},
                        new Setter{ Property = Button.BorderWidthProperty ,Value = 1},
                        new Setter{ Property = Button.BorderColorProperty ,Value = (Color)Application.Current.Resources["CornflowerBlue"]}
                    }
                };

                var styleStateN = new VisualState
                {
                    Name = VisualStateManager.CommonStates.Disabled,
                    Setters =
                    {
                        new Setter{ Property = Button.TextColorProperty ,Value = (Color)Application.Current.Resources[Constants.Colors.LightGray1Key]},
                        new Setter{ Property = Button.BackgroundColorProperty ,Value = (Color)Application.Current.Resources[Constants.Colors.LightGray3Key]},
                        new Setter{ Property = Button.BorderWidthProperty ,Value = 0}
                    }
                };
                #endregion
                // Captures this detail card's ticket for opening its details.
                var eventHandlerDetailTicket = new EventHandler
                    (async (s, e) => await _myTicketsService.OpenTicketDetails(ticket));
                VisualStateManager.SetVisualStateGroups(_myTicketsService.CalculatioButtonCancellation, new VisualStateGroupList() { new VisualStateGroup { Name = nameof(VisualStateManager.CommonStates), States = { style, styleStateN } } });
                // Same rule as the list card: the flag picks details through AvailHt, otherwise
                // cancellation through IsCancellationEnabled, with the matching button text.
                if (((BookingOptions)_bookingOptions.Value).UsingPublicBookingAndROMTicketsInTELDEROMobile)
                {
                    _myTicketsService.CalculatioButtonCancellation.Clicked += eventHandlerDetailTicket;
                    _myTicketsService.CalculatioButtonCancellation.IsEnabled = ticket.AvailHt;
                    _myTicketsService.CalculatioButtonCancellation.Text = "Детали";
                }
                else
                {
                    _myTicketsService.CalculatioButtonCancellation.Clicked += (s, e) => _myTicketsService.CancelTicket(ticket);
                    _myTicketsService.CalculatioButtonCancellation.IsEnabled = ticket.IsCancellationEnabled;
                    _myTicketsService.CalculatioButtonCancellation.Text = "Аннулировать";
                }

                // Four auto rows in a star column plus an auto column; every child below is placed
                // in column 0.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                   {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                    }
                };

                grid.Children.Add(textAndDate);
                grid.Add(backgroundBorder, 0, 1);
                grid.Add(gridStackTo, 0, 2);
                // The service's button goes last, in row 3 under the route.
                grid.Add(_myTicketsService.CalculatioButtonCancellation, 0, 3);
                // As in the list card, the service's CurrentView ends up holding the detail card
                // built last.
                _myTicketsService.CurrentView = grid;
                grid.BindingContext = _myTicketsService;
                return grid;
            };
            // Only collectionViewDetail gets this template here; the revision detail view just
            // gets its empty view and context menu.
            collectionViewDetail.ItemTemplate = CreateBookedTiketDataTemplate(viewContentDetails);
            // List views get the tickets menu and detail views the ticket-details menu, so each
            // pair is wired to match its template.
            _uIPageService.CreateContextMenuTicketDetails(collectionViewDetail);
            _uIPageService.CreateContextMenuTickets(collectionView);
            _uIPageService.CreateContextMenuTickets(collectionViewForRevision);
            _uIPageService.CreateContextMenuTicketDetails(collectionViewForRevisionDetail);

            // A tap on an item passes it to ShowBottomSheet; the as cast gives null when the item
            // is not a MyTicketVM.
            collectionView.ItemTapGesture(t => ShowBottomSheet(t.Item as MyTicketVM), 1);
            collectionViewForRevision.ItemTapGesture(t => ShowBottomSheet(t.Item as MyTicketVM), 1);
            #endregion
            // IMemoryCache.Get returns the type's default when the key is absent, so
            // _stateListBooking is null when no state was saved.
            _stateListBooking = _memoryCache.Get<TicketStateRestoreModel>(Constants.Services.MyTickets.KeySaveState);
            // Another part of the app passes this value through the cache under
            // PassingAreaCoverageData; it is null when the key was never set.
            objectPageValueForCoverageArea = _memoryCache.Get<string>(Constants.Services.MyTickets.PassingAreaCoverageData);
            if (objectPageValueForCoverageArea != null)
            {
                // After reading, the entry is replaced with an empty string, so a later
                // construction of the page does not pick up the same passed value again.
                _memoryCache.Set<string>(Constants.Services.MyTickets.PassingAreaCoverageData, string.Empty);
            }
            _locationService = locationService;
        }
        catch (Exception ex)
        {
            // The exception is tracked and then rethrown with throw;, which keeps the stack trace,
            // so building the page still fails for the caller.
            CrashesService.TrackException(ex);
            throw;
        }
    }
}
