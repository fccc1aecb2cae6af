/*
 * A MAUI menu item that carries two extra display strings, a title and a subtitle.
 */
using Microsoft.Maui.Controls;

namespace PelriTia.Views.Company
{
	public class ExtendedMenuItem : MenuItem
	{
		public string Title { get; set; }
		public string SubTitle { get; set; }
    }
}
