/*
 * Plain data holder for one country: its name, Alpha2Code, PhoneCode and LanguageCodes, plus the
 * LoginApp and Supported flags.
 */
namespace PelriTia.Utils;

public class Country
{
    

    public string Name { get; set; }

    public string Alpha2Code { get; set; }

    public string PhoneCode { get; set; }

    public string LanguageCodes { get; set; }

    public bool LoginApp { get; set; }

    public bool Supported { get; set; }
}
