/*
 * Builds styling from the application's resource dictionary. It provides snackbar options for
 * success, warning and error, lookups for fonts and typed resources, and a region theme. The
 * region theme writes the region's primary color into the shared resources, onto the current
 * Shell, and into the native navigation bar. IStyleService adds the shared default popup options.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using PelriTia.Helpers;
using PelriTia.Models;
using System;
using System.Linq;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;

namespace PelriTia.Services
{
    public class StyleService : IStyleService
    {
        private IFirebaseCrashlyticsService _crashService;
        private INativeStyleService _nativeStyleService;

        public StyleService(IFirebaseCrashlyticsService crashService, INativeStyleService nativeStyleService)
        {
            _crashService = crashService;
            _nativeStyleService = nativeStyleService;
        }

        /// <summary>
        /// Reads ColorWhite and ColorSuccess directly from Application.Current.Resources. If the
        /// application is missing, a key is missing or a cast fails, the exception leads to plain
        /// default SnackbarOptions instead of the styled ones.
        /// </summary>
        public static SnackbarOptions SnackbarSuccess()
        {
            try
            {
                var font = GetFontFromResources("FontDefaultRegular");

                var colorWhite = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["ColorWhite"];

                // Create custom Snackbar with success style
                var snackbarOptions = new SnackbarOptions
                {
                    BackgroundColor = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ColorSuccess"],
                    TextColor = colorWhite,
                    Font = font,
                    ActionButtonTextColor = colorWhite,
                    ActionButtonFont = font,
                };

                return snackbarOptions;
            }
            catch (Exception ex)
            {
                return new CommunityToolkit.Maui.Core.SnackbarOptions();
            }
        }

        /// <summary>
        /// Same construction as SnackbarSuccess, but with ColorWarning as the background.
        /// </summary>
        public static SnackbarOptions SnackbarWarning()
        {
            try
            {
                var font = GetFontFromResources("FontDefaultRegular");

                var colorWhite = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["ColorWhite"];

                // Create custom Snackbar with warning style
                var snackbarOptions = new SnackbarOptions
                {
                    BackgroundColor = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ColorWarning"],
                    TextColor = colorWhite,
                    Font = font,
                    ActionButtonTextColor = colorWhite,
                    ActionButtonFont = font,
                };

                return snackbarOptions;
            }
            catch (Exception ex)
            {
                return new CommunityToolkit.Maui.Core.SnackbarOptions();
            }
        }

        /// <summary>
        /// Same construction as SnackbarSuccess, but with ColorDanger as the background.
        /// </summary>
        public static SnackbarOptions SnackbarError()
        {
            try
            {
                var font = GetFontFromResources("FontDefaultRegular");

                var colorWhite = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["ColorWhite"];

                // Create custom Snackbar with error style
                var snackbarOptions = new SnackbarOptions
                {
                    BackgroundColor = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ColorDanger"],
                    TextColor = colorWhite,
                    Font = font,
                    ActionButtonTextColor = colorWhite,
                    ActionButtonFont = font,
                };

                return snackbarOptions;
            }
            catch (Exception ex)
            {
                return new CommunityToolkit.Maui.Core.SnackbarOptions();
            }
        }

        /// <summary>
        /// Runs on the main thread because it changes UI resources and the Shell. If there is no
        /// stored region or the region's PrimaryColor is null or empty, nothing changes.
        /// </summary>
        public Task SetRegionTheme() {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var region = StorageHelper.Region;
                var primaryColor = region?.PrimaryColor;

                if (!string.IsNullOrEmpty(primaryColor))
                {
                    try
                    {
                        // Color.Parse receives the region's string. If parsing throws, the
                        // exception is recorded and none of the colors below are applied.
                        var color = Color.Parse(primaryColor);

                        // Style App Shell Bar
                        Microsoft.Maui.Controls.Application.Current.Resources["ColorPrimary"] = color;
                        // Replacing the ColorPrimary and ColorNavBar entries updates every element
                        // that refers to these keys dynamically.
                        Microsoft.Maui.Controls.Application.Current.Resources["ColorNavBar"] = color;

                        // Style Shell accordingly
                        var shell = INavigationService.CurrentShell;
                        if (shell is not null)
                        {
                            // update the new background
                            shell.BackgroundColor = color;

                            // make sure the layout is invalidated for this page
                            shell.ForceLayout();
                            // Forces a re-layout and re-measure so the new Shell background takes
                            // effect on the page already on screen.
                            shell.InvalidateMeasure();
                        }

                        // Passes the same color to the platform-specific style service for the
                        // native navigation bar.
                        _nativeStyleService.ForceNavBarColorUpdate(color);
                    }
                    catch(Exception ex)
                    {
                        _crashService.RecordException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Builds a 16-point regular font only if the key exists and its value is a string family
        /// name. The final true enables font scaling. In every other case the result is
        /// Font.Default.
        /// </summary>
        public static Microsoft.Maui.Font GetFontFromResources(string fontKey)
        {
            if (Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(fontKey, out object fontFamily))
            {
                if (fontFamily is string family)
                {
                    // Create a font from resources
                    return Microsoft.Maui.Font.OfSize(family, 16, Microsoft.Maui.FontWeight.Regular, Microsoft.Maui.FontSlant.Default, true);
                }
            }

            return Microsoft.Maui.Font.Default;
        }

        /// <summary>
        /// Returns null when the key is absent or the value is not a T. The class constraint is
        /// what allows the `as` cast.
        /// </summary>
        public static T? GetResourceValue<T>(string key)
            where T : class
        {
            try
            {
                Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out object value);

                return value as T;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Each read of DefaultPopupOptions creates a new options object, so a caller that changes it
    /// does not affect other popups. These popups cannot be dismissed by tapping outside, use a
    /// transparent rounded shape with radius 3, and have a centered half-opacity shadow.
    /// </summary>
    public interface IStyleService
    {
        // Popups

        public static PopupOptions DefaultPopupOptions =>
            new()
            {
                CanBeDismissedByTappingOutsideOfPopup = false,
                Shape = new RoundRectangle()
                {
                    CornerRadius = 3,
                    Stroke = Colors.Transparent,
                    StrokeThickness = 0,
                    BackgroundColor = Colors.Transparent,
                },

                Shadow = new Shadow() { Opacity = 0.5f, Offset = new(0, 0) }
            };

        // Shell

        Task SetRegionTheme();
    }
}
