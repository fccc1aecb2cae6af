/*
 * Holds region data: a collection of regions, each with names, imagery, rail stations,
 * destinations, operators and a location. The copy constructor builds a region from another one.
 * It rewrites the asset host prefix in three image URLs to the CDN host and collapses the nullable
 * flags.
 */
using MibeNo;
using System;
using System.Collections.Generic;

namespace PelriTia.Models;

public class RegionResponseModel
{
	public IEnumerable<RegionModel> Items { get; set; }
}


public class RegionModel
{
	public RegionModel() { }
	/// <summary>
	/// Copies every property from r. Lists and Location are shared references, not cloned.
	/// ImageInverse is copied unchanged, while Image, ImageFeatured and ImageMasthead get the host
	/// rewrite.
	/// </summary>
	public RegionModel(RegionModel r)
	{
		this.Id = r.Id;
		this.Type = r.Type;
		this.Name = r.Name;
		this.Description = r.Description;
		this.Country = r.Country;
		this.PrimaryColor = r.PrimaryColor;
		// Only the exact prefix string is replaced, so URLs on any other host pass through
		// unchanged.
		this.Image = r.Image.Replace("https://assets.transitpass.example/CDN/", "https://cdn.transitpass.example/");
		this.ImageInverse = r.ImageInverse;
		this.ImageFeatured = r.ImageFeatured.Replace("https://assets.transitpass.example/CDN/", "https://cdn.transitpass.example/");
		this.RailStations = r.RailStations;
		this.DisplayName = r.DisplayName;
		this.Destinations = r.Destinations;
		this.ImageMasthead = r.ImageMasthead.Replace("https://assets.transitpass.example/CDN/", "https://cdn.transitpass.example/");
		// A null HasPin or HasBookableService becomes false, so a copy always carries a definite
		// value.
		this.HasPin = r.HasPin == true;
		this.HasBookableService = r.HasBookableService == true;
		this.TwitterHandle = r.TwitterHandle;
		this.Location = r.Location;
		this.RunBy = r.RunBy;
	}
	public int Id { get; set; }
	public string Name { get; set; }
	public string DisplayName { get; set; }
	public string Description { get; set; }
	public string Country { get; set; }
	public string ImageMasthead { get; set; }
	public string Image { get; set; }
	public string ImageInverse { get; set; }
	public string ImageFeatured { get; set; }
	public List<RailModel> RailStations { get; set; }
	public List<DestinationModel> Destinations { get; set; }
	public bool? HasPin { get; set; }
	public bool? HasBookableService { get; set; }
	public string TwitterHandle { get; set; }
	public string Type { get; set; }
	public string PrimaryColor { get; set; }
	public LatitudeLongitude Location { get; set; }
	public List<ServiceRunByModel> RunBy { get; set; }
}

public class ServiceRunByModel
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string Image { get; set; }
}





public class RailModel
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public LatitudeLongitude Location { get; set; }
}
