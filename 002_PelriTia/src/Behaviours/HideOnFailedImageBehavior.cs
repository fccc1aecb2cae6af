/*
 * Makes an Image visible each time its Loaded event fires, then resolves its source to a platform
 * image through the handler's MAUI context. A null result or any exception hides the image again,
 * and detaching unsubscribes.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Behaviours;

public class HideOnFailedImageBehavior : Behavior<Image>
{
    protected override void OnAttachedTo(Image bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.Loaded += OnImageLoaded;
    }

    protected override void OnDetachingFrom(Image bindable)
    {
        base.OnDetachingFrom(bindable);
        bindable.Loaded -= OnImageLoaded;
    }

    private async void OnImageLoaded(object sender, EventArgs e)
    {
        if (!(sender is Image img)) return;
        // The image is made visible before the check, so one that a failed load hid can reappear
        // when it loads again.
        img.IsVisible = true;
        try
        {
            var platformView = await img.Source.GetPlatformImageAsync(img.Handler?.MauiContext);
            if (platformView == null)
            {
                img.IsVisible = false;
            }
        }
        catch (Exception)
        {
            img.IsVisible = false;
        }
    }
}
