/*
 * Builds in code the view for one notification row: an outer vertical stack holding a
 * right-aligned date label and, below it, a horizontal row with a bus icon, a subject and message
 * text column, and a fixed-width blank spacer. The date binds against the item itself. The row's
 * binding context is rebound to the item's Content, so the subject and message bindings resolve
 * against that nested object. A date converter is looked up in the application's resources each
 * time a row is built, and it is optional.
 */
namespace PelriTia.Views.Notifications;

public partial class NotificationsPage :
global::Microsoft.Maui.Controls.ContentPage
{
    private sealed partial class NotificationTemplate
    {
        /// <summary>
        /// Creates a new tree of controls on every call, so each row gets its own instances. The
        /// result is typed as object and is the outer StackLayout.
        /// </summary>
        internal object LoadDataTemplate()
        {
            global::Microsoft.Maui.Controls.StackLayout itemLayout = new global::Microsoft.Maui.Controls.StackLayout();
            itemLayout.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
            itemLayout.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(15d));
            // There is no spacing between the date and the content row. The date's negative bottom
            // margin then pulls the two closer still.
            itemLayout.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 0d);

            // Stays null when there is no current Application, no resource under that key, or the
            // resource is not an IValueConverter. In that case the binding passes Date through
            // without conversion.
            global::Microsoft.Maui.Controls.IValueConverter? humanizeConverter = null;
            if (global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("HumanizeConverter", out object? resource) == true)
            {
                humanizeConverter = resource as global::Microsoft.Maui.Controls.IValueConverter;
            }

            global::Microsoft.Maui.Controls.Label dateLabel = new global::Microsoft.Maui.Controls.Label();
            dateLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding(nameof(global::PelriTia.Models.NotificationItem.Date), converter: humanizeConverter));
            // A bottom margin of -10 with zero stack spacing makes the content row start 10 units
            // above the label's bottom edge, so the two overlap and the date sits tight above the
            // icon row.
            dateLabel.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(0d, 0d, 0d, -10d));
            dateLabel.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
            dateLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
            dateLabel.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.End);
            dateLabel.StyleClass = new global::System.Collections.Generic.List<string>(3) { "Small", "Muted", "NoWrap" };
            itemLayout.Children.Add(dateLabel);

            global::Microsoft.Maui.Controls.StackLayout contentLayout = new global::Microsoft.Maui.Controls.StackLayout();
            contentLayout.SetValue(global::Microsoft.Maui.Controls.StackLayout.OrientationProperty, global::Microsoft.Maui.Controls.StackOrientation.Horizontal);
            contentLayout.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 15d);
            // Rebinds this row and all its children to the item's Content, so the Subject and
            // Message paths below are looked up on that object rather than on the item. If Content
            // is null, those labels get no value from their bindings.
            contentLayout.SetBinding(global::Microsoft.Maui.Controls.BindableObject.BindingContextProperty, new global::Microsoft.Maui.Controls.Binding(nameof(global::PelriTia.Models.NotificationItem.Content)));

            global::Microsoft.Maui.Controls.Image busImage = new global::Microsoft.Maui.Controls.Image();
            // The image is loaded by file name, and every row built here shows this same icon
            // whatever the notification says.
            busImage.SetValue(global::Microsoft.Maui.Controls.Image.SourceProperty, global::Microsoft.Maui.Controls.ImageSource.FromFile("ic_bus_48_colour"));
            busImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 48d);
            busImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 48d);
            busImage.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            busImage.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
            contentLayout.Children.Add(busImage);

            global::Microsoft.Maui.Controls.StackLayout textLayout = new global::Microsoft.Maui.Controls.StackLayout();
            // FillAndExpand lets the text column take the width left between the 48-unit icon and
            // the 75-unit spacer, after the 15-unit gaps.
            textLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
            textLayout.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            textLayout.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 2d);

            global::Microsoft.Maui.Controls.Label subjectLabel = new global::Microsoft.Maui.Controls.Label();
            subjectLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding(nameof(global::PelriTia.Models.NotificationMessage.Subject)));
            subjectLabel.StyleClass = new global::System.Collections.Generic.List<string>(1) { "ListTitle" };
            textLayout.Children.Add(subjectLabel);

            global::Microsoft.Maui.Controls.Label messageLabel = new global::Microsoft.Maui.Controls.Label();
            messageLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding(nameof(global::PelriTia.Models.NotificationMessage.Message)));
            messageLabel.StyleClass = new global::System.Collections.Generic.List<string>(1) { "ListText" };
            // Limits the message to two lines and truncates it at the tail, so a long message
            // cannot make a row grow taller.
            messageLabel.SetValue(global::Microsoft.Maui.Controls.Label.MaxLinesProperty, 2);
            messageLabel.SetValue(global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, global::Microsoft.Maui.LineBreakMode.TailTruncation);
            textLayout.Children.Add(messageLabel);

            contentLayout.Children.Add(textLayout);

            // This transparent 75-unit-wide box at the row's right end keeps the text column away
            // from that edge. It draws nothing visible itself.
            global::Microsoft.Maui.Controls.BoxView spacer = new global::Microsoft.Maui.Controls.BoxView();
            spacer.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Transparent);
            spacer.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 75d);
            contentLayout.Children.Add(spacer);

            itemLayout.Children.Add(contentLayout);
            return itemLayout;
        }
    }
}
