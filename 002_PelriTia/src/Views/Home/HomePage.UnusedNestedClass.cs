/*
 * Adds to the HomePage partial class a private sealed nested class whose only member is an empty
 * constructor.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Storage;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using MibeNo;

namespace PelriTia.Views.Home;

public partial class HomePage : ContentPage
{
	private sealed class my
	{
		/// <summary>
		/// The body is empty, so creating an instance runs no setup.
		/// </summary>
		public my()
		{
		}
	}
}
