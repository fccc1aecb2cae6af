/*
 * Builds a data template whose instances are horizontal, wrapping flex layouts, each filled with
 * four copies of the flex item template.
 */
using CommunityToolkit.Maui.Extensions;
using DMS.LocationDtos;
using Flurl;
using DMS.Components.Supports;
using Microsoft.Maui.Layouts;
using PelriTia.Data;
using PelriTia.Entities;
using PelriTia.Ex;
using PelriTia.Models;
using PelriTia.Repositories;
using PelriTia.Views.DelayPopUP;
using PelriTia.Data.EventBus;
using PelriTia.Data.PathIcon.Functions;
using PelriTia.Data.PathIcon.Rendering;
using PelriTia.Utils;
using Timer = System.Timers.Timer;

namespace PelriTia.Views.Region;

public partial class RegionPage : ContentPage
{
    private DataTemplate CreateFlexRowTemplate()
    {
        // The factory runs each time the template creates content, so every row gets its own
        // layout and items.
        return new DataTemplate(() =>
        {
            var flexLayout = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap
            };
            // The four placeholder objects set how many items the row holds; Wrap moves items onto
            // further lines when the width runs out.
            BindableLayout.SetItemsSource(flexLayout, new object[] { new object(), new object(), new object(), new object() });
            BindableLayout.SetItemTemplate(flexLayout, CreateFlexItemTemplate());
            return flexLayout;
        });
    }
}
