using SkiaSharp;

namespace PelriTia.Helpers;

public static class ImageHelper
{
	/// <summary>
	/// Server images may come without a scheme ("//cdn.host/a.png" or "cdn.host/a.png"); they are
	/// given https. Absolute addresses, and null or empty values, are returned as they are.
	/// </summary>
	public static string WebImage(string path)
	{
		if (string.IsNullOrEmpty(path) || path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			return path;

		return "https://" + path.TrimStart('/');
	}

	/// <summary>
	/// Scales the image down to fit within maxWidth by maxHeight, keeping its proportions (a
	/// smaller image keeps its size), and returns it as a Base64 JPEG.
	/// </summary>
	public static Task<string> GetResizedImageBase64(Stream stream, int maxWidth, int maxHeight) => Task.Run(() =>
	{
		using var bitmap = SKBitmap.Decode(stream) ?? throw new ArgumentException("The stream holds no image.", nameof(stream));

		var scale = Math.Min(1, Math.Min((double)maxWidth / bitmap.Width, (double)maxHeight / bitmap.Height));
		var size = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));

		using var resized = bitmap.Resize(size, new SKSamplingOptions(SKCubicResampler.Mitchell));
		using var data = resized.Encode(SKEncodedImageFormat.Jpeg, 85);
		return Convert.ToBase64String(data.ToArray());
	});
}
