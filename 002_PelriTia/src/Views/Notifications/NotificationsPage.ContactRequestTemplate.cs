/*
 * Builds, in code, the visual tree for one contact-request row in the notifications list: a
 * right-aligned date label above a horizontal row holding an icon, a title and a spacer. Only the
 * date is bound to the item. Its converter is looked up by key, first in the page's resources
 * through root and then in the application's.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Models;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    // 数据模板 (DataTemplate)，用于动态生成“联系请求”通知列表项的 UI 结构
    private sealed partial class NotificationItemTemplate
    {
        // 引用当前的根页面
        internal NotificationsPage root;

        // 加载数据模板的核心方法
        internal object LoadDataTemplate()
        {
            // 日期标签，绑定 "Date" 并经 HumanizeConverter 转换
            var dateLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            dateLabel.StyleClass = new List<string> { "Small", "Muted", "NoWrap" };
            // The converter is looked up again each time the template loads. If neither dictionary
            // holds the key, or the value is not an IValueConverter, the as cast gives null and
            // the binding has no converter.
            dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(NotificationItem.Date), converter: FindResource("HumanizeConverter") as IValueConverter));

            // 图标
            var iconImage = new Image
            {
                Source = ImageSource.FromFile("ic_chat_48_colour"),
                WidthRequest = 48,
                HeightRequest = 48,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            // 内容文本
            var titleLabel = new Label { Text = "You made a contact request" };
            // The title is fixed text, not bound, so every row built from this template shows the
            // same sentence.
            titleLabel.StyleClass = new List<string> { "ListTitle" };

            var textLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2
            };
            textLayout.Children.Add(titleLabel);

            var spacer = new BoxView
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 75
            };

            // The row is horizontal, so its children sit left to right in the order they are added
            // below.
            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };
            rowLayout.Children.Add(iconImage);
            rowLayout.Children.Add(textLayout);
            // The title takes the width left after the 48 icon, the 75 spacer and two 15 gaps,
            // 153 units in all.
            rowLayout.Children.Add(spacer);

            // 组装布局树 (背景色、边距、间距)
            var itemLayout = new StackLayout
            {
                BackgroundColor = Colors.White,
                Padding = new Thickness(15),
                Spacing = 0
            };
            // The date is added first so it sits above the row, and its bottom margin of -10 pulls
            // the row up toward it.
            itemLayout.Children.Add(dateLabel);
            itemLayout.Children.Add(rowLayout);
            return itemLayout;
        }

        // 先在页面资源中查找，再在应用资源中查找
        private object FindResource(string key)
        {
            // Page resources take precedence over application resources for the same key. A null
            // root skips straight to the application lookup.
            if (root != null && root.Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            // Returning null tells the caller that the key is missing from both dictionaries.
            return null;
        }
    }
}
