/*
 * Checks each value converter against small fixed inputs, calling it the way a binding would and
 * comparing the boxed result with the expected value. Each case pins down an edge: what counts as
 * unset or empty, when a URL gets a scheme, singular against plural text, and where a date stops
 * being today.
 */
using System.Globalization;
using PelriTia.Converters;
using Xunit;

namespace PelriTia.Tests;

public class ConvertersTests
{
    /// <summary>
    /// Every case goes through this helper, so every converter sees target type object, a null
    /// parameter and the invariant culture; a converter whose output depends on either would need
    /// its own call.
    /// </summary>
    static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);

    [Theory]
    [InlineData(null, false)]
    [InlineData("", false)]
    [InlineData("text", true)]
    [InlineData(3, true)]
    public void NullToBool_is_true_for_a_set_value_and_Revert_is_the_opposite(object? value, bool set)
    {
        // An empty string counts as unset just like null, while any other value, even a number,
        // counts as set.
        Assert.Equal(set, Convert(new NullToBoolConverter(), value));
        // Revert must give the exact negation for every row, null and empty string included.
        Assert.Equal(!set, Convert(new NullToBoolConverterRevert(), value));
    }

    [Fact]
    public void NotEmptyListToBool_needs_an_item()
    {
        Assert.Equal(false, Convert(new NotEmptyListToBoolConverter(), null));
        Assert.Equal(false, Convert(new NotEmptyListToBoolConverter(), new List<int>()));
        // Null and an empty list both give false; one item is enough for true.
        Assert.Equal(true, Convert(new NotEmptyListToBoolConverter(), new List<int> { 1 }));
    }

    [Theory]
    [InlineData(1, "1 trip remaining")]
    [InlineData(3, "3 trips remaining")]
    public void TripsRemaining_counts_trips(int count, string text) => Assert.Equal(text, Convert(new TripsRemainingConverter(), count));

    [Theory]
    [InlineData("//cdn.example/a.png", "https://cdn.example/a.png")]
    [InlineData("cdn.example/a.png", "https://cdn.example/a.png")]
    [InlineData("http://localhost:5080/a.png", "http://localhost:5080/a.png")]
    [InlineData(null, null)]
    public void EnsureHttp_gives_a_scheme_only_where_missing(string? path, string? url) => Assert.Equal(url, Convert(new EnsureHttpConverter(), path));

    [Fact]
    public void IsToday_and_BoolInverse()
    {
        // 23 hours after midnight today still counts as today, and one day back does not, so the
        // check is on the date and not on a window around now.
        Assert.Equal(true, Convert(new IsTodayConverter(), DateTime.Today.AddHours(23)));
        Assert.Equal(false, Convert(new IsTodayConverter(), DateTime.Today.AddDays(-1)));
        Assert.Equal(false, Convert(new BoolInverseConverter(), true));
        // Null is treated as false, so the inverse gives true.
        Assert.Equal(true, Convert(new BoolInverseConverter(), null));
    }
}
