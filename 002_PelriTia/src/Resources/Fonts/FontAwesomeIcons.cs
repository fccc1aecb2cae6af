namespace FontAwesome;

/// <summary>
/// Font Awesome 5 Free glyphs, named as FontAwesomeConverter looks them up ("arrow-left" is
/// ArrowLeft). Only the icons the app names.
/// </summary>
public static class FontAwesomeIcons
{
    /// <summary>
    /// Kept in alphabetical order of name. A new icon takes its kebab-case name in Pascal case, as
    /// "sort-amount-down-alt" becomes SortAmountDownAlt, or the converter will not find it.
    /// </summary>
    public const string AngleRight = "\uf105";
    public const string ArrowLeft = "\uf060";
    public const string ArrowRight = "\uf061";
    public const string Ban = "\uf05e";
    public const string Bell = "\uf0f3";
    public const string BellSlash = "\uf1f6";
    public const string Broom = "\uf51a";
    public const string Brush = "\uf55d";
    public const string Bus = "\uf207";
    public const string BusAlt = "\uf55e";
    public const string CalendarDay = "\uf783";
    public const string CartPlus = "\uf217";
    public const string Check = "\uf00c";
    public const string CheckCircle = "\uf058";
    public const string DotCircle = "\uf192";
    public const string ExchangeAlt = "\uf362";
    public const string ExclamationTriangle = "\uf071";
    public const string Filter = "\uf0b0";
    public const string Gift = "\uf06b";
    public const string Google = "\uf1a0";
    public const string History = "\uf1da";
    public const string InfoCircle = "\uf05a";
    public const string LocationArrow = "\uf124";
    public const string Minus = "\uf068";
    public const string Plus = "\uf067";
    public const string Qrcode = "\uf029";
    public const string ShoppingBasket = "\uf291";
    public const string SortAmountDownAlt = "\uf884";
    public const string SortDown = "\uf0dd";
    public const string Stopwatch = "\uf2f2";
    public const string SyncAlt = "\uf2f1";
    public const string TicketAlt = "\uf3ff";
    public const string Times = "\uf00d";
    public const string Usb = "\uf287";
    public const string Users = "\uf0c0";
    public const string VolumeUp = "\uf028";
    public const string Walking = "\uf554";
    public const string Wheelchair = "\uf193";
    public const string Wifi = "\uf1eb";
}
