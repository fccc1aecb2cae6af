/*
 * Builds the booking summary page in code: a background image sits under a grid whose scrollable
 * upper row lists bookings and whose lower row holds the proceed button. The view model given to
 * the constructor becomes the binding context. Its HasTicketsToPurchase value shows or hides the
 * time-limit notice and switches the button text between making a payment and confirming. Each
 * item in Bookings is rendered through LoadDataTemplate.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings
{
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views/Bookings/ConfirmBookingLegacyPage.xaml")]
    public partial class ConfirmBookingLegacyPage : global::Microsoft.Maui.Controls.ContentPage
    {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private global::Microsoft.Maui.Controls.ContentPage CurrentPage;
        
        public ConfirmBookingLegacyPage(ConfirmBookingLegacyViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("CurrentPage")]
        private void InitializeComponent()
        {
            CurrentPage = this;
            Title = AppResources.BookingSummaryTitle;

            var backgroundImage = new Image
            {
                Source = ImageSource.FromFile("bg_map"),
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            var headingLabel = new Label
            {
                Text = AppResources.BookingYourBooking,
                StyleClass = new global::System.Collections.Generic.List<string>(1) { "Heading1" },
                FontSize = 28d
            };

            var noticeLabel = new Label
            {
                Text = "Please note:",
                StyleClass = new global::System.Collections.Generic.List<string>(1) { "Bold" }
            };

            var noticeTextLabel = new Label
            {
                Text = "You will need complete your ticket purchase within 10 minutes to confirm your booking."
            };

            var noticeLayout = new VerticalStackLayout
            {
                Spacing = 0d
            };
            noticeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasTicketsToPurchase"));
            noticeLayout.Children.Add(noticeLabel);
            noticeLayout.Children.Add(noticeTextLabel);

            var bookingsLayout = new VerticalStackLayout
            {
                Spacing = 15d
            };
            bookingsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Bookings"));
            BindableLayout.SetItemTemplate(bookingsLayout, new DataTemplate(LoadDataTemplate));

            var contentLayout = new VerticalStackLayout
            {
                Padding = new Thickness(15),
                Spacing = 15d
            };
            contentLayout.Children.Add(headingLabel);
            contentLayout.Children.Add(noticeLayout);
            contentLayout.Children.Add(bookingsLayout);

            var scrollView = new ScrollView
            {
                Content = contentLayout
            };
            Grid.SetRow(scrollView, 0);

            var proceedButton = new Button
            {
                Margin = new Thickness(15)
            };
            Grid.SetRow(proceedButton, 1);
            proceedButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ProceedCommand", source: this));

            var paymentTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("HasTicketsToPurchase"),
                Value = "True"
            };
            paymentTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = AppResources.MakePayment });
            proceedButton.Triggers.Add(paymentTrigger);

            var confirmTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("HasTicketsToPurchase"),
                Value = "False"
            };
            confirmTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = AppResources.BookingConfirm });
            proceedButton.Triggers.Add(confirmTrigger);

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.Children.Add(scrollView);
            contentGrid.Children.Add(proceedButton);

            var rootGrid = new Grid();
            rootGrid.Children.Add(backgroundImage);
            rootGrid.Children.Add(contentGrid);

            Content = rootGrid;
        }

        private object LoadDataTemplate()
        {
            var summary = new BookingSummaryTemplate();
            summary.Content = CreateBookingView();
            // The style is looked up in the page's resources first, then in the application's
            // resources. If neither holds the key, the template keeps its default style.
            if (Resources.TryGetValue("BookingSummaryStyle", out var style)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("BookingSummaryStyle", out style)))
            {
                summary.Style = (Style)style;
            }
            summary.SetBinding(BookingSummaryTemplate.ViewModelProperty, new Binding("BindingContext.ProceedCommand", source: this));
            return summary;
        }
    }
}
