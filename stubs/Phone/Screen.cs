// Stands in for the phone's screen and touch: draws the visible elements of a page as lines of text, and finds what a tap, typed text or pick lands on.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Phone;

/// <summary>One drawn element: its line of text, its nesting depth, and the collection item it belongs to.</summary>
sealed record Line(Element Element, string Text, int Depth, ItemsView? Items, object? Item, View? ItemView);

sealed class Screen
{
	readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> realized = new();

	/// <summary>The visible elements under <paramref name="root"/>, in the order a reader meets them.</summary>
	public List<Line> Draw(Element root)
	{
		var lines = new List<Line>();
		Walk(root, 0, lines, null);
		return lines;
	}

	void Walk(Element element, int depth, List<Line> lines, Line? item)
	{
		if (element is VisualElement { IsVisible: false })
			return;
		if (Describe(element) is { Length: > 0 } text)
			lines.Add(new Line(element, text, depth, item?.Items, item?.Item, item?.ItemView));
		if (element is Page page && Shell.GetTitleView(page) is View titleView)
			Walk(titleView, depth, lines, item);
		if (element is ItemsView items)
		{
			foreach (var (entry, view) in Realize(items))
				Walk(view, depth + 1, lines, new Line(view, "", depth + 1, items, entry, view));
			return;
		}
		if (element is InputView or Picker or DatePicker or TimePicker or WebView or Button or ImageButton)
			return;
		foreach (var child in Children(element))
			Walk(child, depth, lines, item);
	}

	/// <summary>A grid's children in reading order: row by row, then column by column.</summary>
	static IEnumerable<Element> Children(Element element)
	{
		var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
		return element is Grid ? children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c)) : children;
	}

	/// <summary>What the screen shows of one element, or null for an element that draws no text of its own.</summary>
	public static string? Describe(Element element) => element switch
	{
		Label label => label.FormattedText is { } formatted ? string.Concat(formatted.Spans.Select(s => s.Text)) : label.Text,
		Button button => Tappable(Name(button.Text, button.AutomationId) ?? Source(button.ImageSource), button),
		// An icon button without an AutomationId is named by its icon, else by its style class (e.g. Close, whose style sets no image).
		ImageButton button => Tappable(Name(button.AutomationId, Source(button.Source) ?? button.StyleClass?.FirstOrDefault()), button),
		Entry entry => $"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]",
		Editor editor => $"[{editor.Placeholder}: {editor.Text}]",
		SearchBar search => $"[{search.Placeholder}: {search.Text}]",
		Switch toggle => $"{Name(toggle.AutomationId, "switch")} [{(toggle.IsToggled ? "on" : "off")}]",
		CheckBox check => $"[{(check.IsChecked ? "x" : " ")}] {check.AutomationId}".TrimEnd(),
		RadioButton radio => $"({(radio.IsChecked ? "o" : " ")}) {radio.Content}",
		Picker picker => $"<{Name(picker.Title, picker.AutomationId)}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")}>",
		DatePicker date => $"<{Name(date.AutomationId, "date")}: {date.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}>",
		TimePicker time => $"<{Name(time.AutomationId, "time")}: {time.Time?.ToString(@"hh\:mm", CultureInfo.InvariantCulture)}>",
		Image image when Source(image.Source) is { } source && (image.Source is not FontImageSource || image.GestureRecognizers.Count > 0) => $"image: {source}",
		WebView web => $"web: {(web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "html" : "")}",
		_ => null,
	};

	static string? Name(string? first, string? second) => string.IsNullOrEmpty(first) ? second : first;

	/// <summary>A button shows its name, or nothing when it has none to tap it by.</summary>
	static string? Tappable(string? name, VisualElement button) => string.IsNullOrEmpty(name) ? null : $"({name}{(button.IsEnabled ? "" : ", disabled")})";

	/// <summary>A picture by its file or address; a font icon by the key the app's resources give its glyph (e.g. trash), drawn only where it takes a tap.</summary>
	static string? Source(ImageSource? source) => source switch
	{
		FileImageSource file => file.File,
		UriImageSource uri => uri.Uri?.ToString(),
		StreamImageSource => "stream",
		FontImageSource { Glyph: { } glyph } when Application.Current is { } app => ((IEnumerable<KeyValuePair<string, object>>)MergedResources.GetValue(app.Resources)!).FirstOrDefault(r => glyph.Equals(r.Value)).Key,
		_ => null,
	};

	/// <summary>The app's resources with those of its merged dictionaries; MAUI keeps this list internal.</summary>
	static readonly PropertyInfo MergedResources = typeof(ResourceDictionary).GetProperty("MergedResources", BindingFlags.Instance | BindingFlags.NonPublic)!;

	/// <summary>
	/// As a collection on a screen does: each item drawn through its template (or the template its
	/// selector picks), group headers before their items, the empty view when there are none. An
	/// item keeps its drawn view while it stays in the list.
	/// </summary>
	IEnumerable<(object Item, View View)> Realize(ItemsView items)
	{
		var cache = realized.GetValue(items, _ => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
		var drawn = new List<(object, View)>();
		var structured = items as StructuredItemsView;
		if (structured?.Header is { } header)
			drawn.Add((header, ViewFor(items, header, structured.HeaderTemplate, cache)));
		var source = items.ItemsSource?.Cast<object>().ToList() ?? [];
		foreach (var entry in source)
		{
			if (items is GroupableItemsView { IsGrouped: true } grouped && entry is IEnumerable group)
			{
				if (grouped.GroupHeaderTemplate != null)
					drawn.Add((entry, ViewFor(items, entry, grouped.GroupHeaderTemplate, cache)));
				foreach (var member in group)
					drawn.Add((member, ViewFor(items, member, items.ItemTemplate, cache)));
			}
			else
				drawn.Add((entry, ViewFor(items, entry, items.ItemTemplate, cache)));
		}
		if (source.Count == 0 && items.EmptyView is { } empty)
			drawn.Add((empty, ViewFor(items, empty, items.EmptyViewTemplate, cache)));
		if (structured?.Footer is { } footer)
			drawn.Add((footer, ViewFor(items, footer, structured.FooterTemplate, cache)));
		foreach (var gone in cache.Keys.Except(drawn.Select(d => d.Item1), ReferenceEqualityComparer.Instance).ToList())
		{
			items.RemoveLogicalChild(cache[gone]);
			cache.Remove(gone);
		}
		return drawn;
	}

	static View ViewFor(ItemsView items, object item, DataTemplate? template, Dictionary<object, View> cache)
	{
		if (cache.TryGetValue(item, out var view))
			return view;
		if (template is DataTemplateSelector selector)
			template = selector.SelectTemplate(item, items);
		view = item as View ?? template?.CreateContent() as View ?? new Label { Text = item.ToString() };
		// As the platform's item holder does: the item is the view's context before it joins the list.
		if (view != item)
			view.BindingContext = item;
		if (view.Parent == null)
			items.AddLogicalChild(view);
		return cache[item] = view;
	}

	/// <summary>
	/// The first line that is <paramref name="text"/> (or whose AutomationId is), else the first that
	/// holds it; "TEXT#N" takes the Nth such line, for repeated elements.
	/// </summary>
	public static Line? Find(IEnumerable<Line> lines, string text, Func<Line, bool>? which = null)
	{
		var nth = 1;
		if (text.LastIndexOf('#') is var hash and > 0 && int.TryParse(text[(hash + 1)..], out var n) && n > 0)
			(text, nth) = (text[..hash], n);
		var candidates = lines.Where(l => which?.Invoke(l) ?? true).ToList();
		return candidates.Where(l => Plain(l).Equals(text, StringComparison.OrdinalIgnoreCase) || text.Equals(l.Element.AutomationId, StringComparison.OrdinalIgnoreCase)).ElementAtOrDefault(nth - 1)
			?? candidates.Where(l => l.Text.Contains(text, StringComparison.OrdinalIgnoreCase) || (l.Element.AutomationId?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false)).ElementAtOrDefault(nth - 1);
	}

	/// <summary>The element's own words, without the marks the screen draws around them.</summary>
	static string Plain(Line line) => line.Element switch
	{
		Button button => button.Text ?? "",
		Entry or Editor or SearchBar => ((InputView)line.Element).Placeholder ?? "",
		Picker picker => picker.Title ?? "",
		RadioButton radio => radio.Content?.ToString() ?? "",
		_ => line.Text,
	};

	/// <summary>
	/// What a finger on the line's element presses: the element itself if it takes taps, else the
	/// nearest enclosing element with a tap gesture, else the collection item it is drawn in; a
	/// label beside a lone check box or switch presses that.
	/// </summary>
	public static Func<string>? TapTarget(Line line)
	{
		for (Element? e = line.Element; e != null && e is not Page; e = e.Parent)
		{
			switch (e)
			{
				case VisualElement { IsEnabled: false }:
					return () => "disabled";
				case IButtonController button:
					return () => { button.SendClicked(); return "tapped"; };
				case Switch toggle:
					return () => { toggle.IsToggled = !toggle.IsToggled; return "toggled"; };
				case CheckBox check:
					return () => { check.IsChecked = !check.IsChecked; return "toggled"; };
				case RadioButton radio:
					return () => { radio.IsChecked = true; return "checked"; };
				case WebView web:
					return () => { _ = Follow(web); return "opened"; };
				case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
					return () => { SendTapped.Invoke(tap, [view, null]); return "tapped"; };
			}
			if (e == line.ItemView && line.Items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
				return () => Select(selectable, line.Item!);
			if (e == line.ItemView)
				break;
		}
		if (line.Element is Label && line.Element.Parent is Layout row && row.OfType<VisualElement>().Where(c => c is CheckBox or Switch).ToList() is [var lone])
			return TapTarget(line with { Element = lone });
		return null;
	}

	/// <summary>The platform's way to raise a tap gesture; MAUI keeps it internal.</summary>
	static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

	static readonly HttpClient Web = new(new HttpClientHandler { AllowAutoRedirect = false });

	/// <summary>The web view loads its address and each address it is sent on to, raising Navigating for each; the page may cancel.</summary>
	static async Task Follow(WebView web)
	{
		if (web.Source is not UrlWebViewSource { Url: { } url } source)
			return;
		var controller = (IWebViewController)web;
		var result = WebNavigationResult.Failure;
		for (var hop = 0; hop < 10; hop++)
		{
			var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
			controller.SendNavigating(navigating);
			if (navigating.Cancel)
				return;
			try
			{
				using var response = await Web.GetAsync(url);
				if (response.Headers.Location is not { } next)
				{
					result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
					break;
				}
				url = new Uri(new Uri(url), next).ToString();
			}
			catch (HttpRequestException)
			{
				break;
			}
		}
		controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
	}

	static string Select(SelectableItemsView items, object item)
	{
		if (items.SelectionMode == SelectionMode.Single)
			items.SelectedItem = item;
		else if (!items.SelectedItems.Remove(item))
			items.SelectedItems.Add(item);
		return "selected";
	}
}
