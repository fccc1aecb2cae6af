/*
 * Nested lookups from a theme key to a MapTheme, and from a style key to a MapStyle of icon path
 * and colour text.
 */
using Microsoft.Maui.Graphics;
using System.Collections.Generic;

namespace PelriTia.Models
{
    public class MapThemes : Dictionary<string, MapTheme>
    {
        public MapThemes() : base()
        {

        }
    }
    public class MapTheme : Dictionary<string, MapStyle>
    {
        public MapTheme() : base() {
            
        }
    }
    public class MapStyle
    {
        public string IconPath { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// Parses Color again on every read, and any text that Color.TryParse rejects gives black.
        /// </summary>
        public Color ColorAsColor => Microsoft.Maui.Graphics.Color.TryParse(Color, out Color x) ? x : Colors.Black;
    }



}
