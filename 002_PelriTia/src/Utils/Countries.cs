/*
 * Holds a fixed table of countries for both language handling and phone dialling codes, and hands
 * it out through CountryList(). The table is a static List<Country> built once by its field
 * initializer, before the class's static members are first used, so no setup call is needed. Each
 * entry sets Name, Alpha2Code, PhoneCode and LanguageCodes, and some entries also set the
 * Supported or LoginApp flag. Every caller of CountryList() receives the same list object, so
 * whatever one caller does to it is what later callers see.
 */
using System.Collections.Generic;

namespace PelriTia.Utils;


/* No sólo es el listado de países para
 * el manejo de lenguaje, es el listado
 * de países para teléfonos
 */
public class Countries
{
    

    /// <summary>
    /// One list shared by the whole program. Entries run alphabetically by Name, so a new country
    /// should go in its place in that order. Entries that don't set Supported or LoginApp keep
    /// whatever default Country gives those properties. LoginApp is set only on Ireland and United
    /// Kingdom, and both also set Supported. PhoneCode is not unique: "+1" appears on Canada and
    /// United States, "+7" on Kazakhstan and Russia, and "+61" on Australia, Christmas Island and
    /// Cocos Islands, so a lookup by dialling code can return more than one country.
    /// </summary>
    private static List<Country> _CountryList = new List<Country>() {
    new Country()
    {
        // Name is the English country name, and Alpha2Code is the two-letter ISO 3166-1 alpha-2
        // code in upper case. PhoneCode starts with "+" and the country calling code. Some entries
        // add a hyphen and an area code, as in "+1-684" or "+44-1481". LanguageCodes is a
        // comma-separated string with no spaces. Each item is either a bare language code such as
        // "ps" or a language-region pair such as "fa-AF", so a split on ',' gives items of both
        // forms.
        Name = "Afghanistan",
        Alpha2Code = "AF",
        PhoneCode = "+93",
        LanguageCodes = "fa-AF,ps,uz-AF,tk",
    },
    new Country()
    {
        Name = "Albania",
        Alpha2Code = "AL",
        PhoneCode = "+355",
        LanguageCodes = "sq,el",
    },
    new Country()
    {
        Name = "Algeria",
        Alpha2Code = "DZ",
        PhoneCode = "+213",
        LanguageCodes = "ar-DZ",
    },
    new Country()
    {
        Name = "American Samoa",
        Alpha2Code = "AS",
        PhoneCode = "+1-684",
        LanguageCodes = "en-AS,sm,to",
    },
    new Country()
    {
        Name = "Andorra",
        Alpha2Code = "AD",
        PhoneCode = "+376",
        LanguageCodes = "ca",
    },
    new Country()
    {
        Name = "Angola",
        Alpha2Code = "AO",
        PhoneCode = "+244",
        LanguageCodes = "pt-AO",
    },
    new Country()
    {
        Name = "Anguilla",
        Alpha2Code = "AI",
        PhoneCode = "+1-264",
        LanguageCodes = "en-AI",
    },
    new Country()
    {
        Name = "Antarctica",
        Alpha2Code = "AQ",
        PhoneCode = "+672",
        LanguageCodes = "",
    },
    new Country()
    {
        Name = "Antigua and Barbuda",
        Alpha2Code = "AG",
        PhoneCode = "+1-268",
        LanguageCodes = "en-AG",
    },
    new Country()
    {
        Name = "Argentina",
        Alpha2Code = "AR",
        PhoneCode = "+54",
        LanguageCodes = "es-AR,en,it,de,fr,gn",
    },
    new Country()
    {
        Name = "Armenia",
        Alpha2Code = "AM",
        PhoneCode = "+374",
        LanguageCodes = "hy",
    },
    new Country()
    {
        Name = "Aruba",
        Alpha2Code = "AW",
        PhoneCode = "+297",
        LanguageCodes = "nl-AW,es,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Australia",
        Alpha2Code = "AU",
        PhoneCode = "+61",
        LanguageCodes = "en-AU",
    },
    new Country()
    {
        Supported = true,
        Name = "Austria",
        Alpha2Code = "AT",
        PhoneCode = "+43",
        LanguageCodes = "de-AT,hr,hu,sl",
    },
    new Country()
    {
        Name = "Azerbaijan",
        Alpha2Code = "AZ",
        PhoneCode = "+994",
        LanguageCodes = "az,ru,hy",
    },
    new Country()
    {
        Name = "Bahamas",
        Alpha2Code = "BS",
        PhoneCode = "+1-242",
        LanguageCodes = "en-BS",
    },
    new Country()
    {
        Name = "Bahrain",
        Alpha2Code = "BH",
        PhoneCode = "+973",
        LanguageCodes = "ar-BH,en,fa,ur",
    },
    new Country()
    {
        Name = "Bangladesh",
        Alpha2Code = "BD",
        PhoneCode = "+880",
        LanguageCodes = "bn-BD,en",
    },
    new Country()
    {
        Name = "Barbados",
        Alpha2Code = "BB",
        PhoneCode = "+1-246",
        LanguageCodes = "en-BB",
    },
    new Country()
    {
        Name = "Belarus",
        Alpha2Code = "BY",
        PhoneCode = "+375",
        LanguageCodes = "be,ru",
    },
    new Country()
    {
        Supported = true,
        Name = "Belgium",
        Alpha2Code = "BE",
        PhoneCode = "+32",
        LanguageCodes = "nl-BE,fr-BE,de-BE",
    },
    new Country()
    {
        Name = "Belize",
        Alpha2Code = "BZ",
        PhoneCode = "+501",
        LanguageCodes = "en-BZ,es",
    },
    new Country()
    {
        Name = "Benin",
        Alpha2Code = "BJ",
        PhoneCode = "+229",
        LanguageCodes = "fr-BJ",
    },
    new Country()
    {
        Name = "Bermuda",
        Alpha2Code = "BM",
        PhoneCode = "+1-441",
        LanguageCodes = "en-BM,pt",
    },
    new Country()
    {
        Name = "Bhutan",
        Alpha2Code = "BT",
        PhoneCode = "+975",
        LanguageCodes = "dz",
    },
    new Country()
    {
        Name = "Bolivia",
        Alpha2Code = "BO",
        PhoneCode = "+591",
        LanguageCodes = "es-BO,qu,ay",
    },
    new Country()
    {
        Name = "Bosnia and Herzegovina",
        Alpha2Code = "BA",
        PhoneCode = "+387",
        LanguageCodes = "bs,hr-BA,sr-BA",
    },
    new Country()
    {
        Name = "Botswana",
        Alpha2Code = "BW",
        PhoneCode = "+267",
        LanguageCodes = "en-BW,tn-BW",
    },
    new Country()
    {
        Supported = true,
        Name = "Brazil",
        Alpha2Code = "BR",
        PhoneCode = "+55",
        LanguageCodes = "pt-BR,es,en,fr",
    },
    new Country()
    {
        Name = "British Virgin Islands",
        Alpha2Code = "VG",
        PhoneCode = "+1-284",
        LanguageCodes = "en-VG",
    },
    new Country()
    {
        Name = "Brunei",
        Alpha2Code = "BN",
        PhoneCode = "+673",
        LanguageCodes = "ms-BN,en-BN",
    },
    new Country()
    {
        Name = "Bulgaria",
        Alpha2Code = "BG",
        PhoneCode = "+359",
        LanguageCodes = "bg,tr-BG",
    },
    new Country()
    {
        Name = "Burkina Faso",
        Alpha2Code = "BF",
        PhoneCode = "+226",
        LanguageCodes = "fr-BF",
    },
    new Country()
    {
        Name = "Burundi",
        Alpha2Code = "BI",
        PhoneCode = "+257",
        LanguageCodes = "fr-BI,rn",
    },
    new Country()
    {
        Name = "Cambodia",
        Alpha2Code = "KH",
        PhoneCode = "+855",
        LanguageCodes = "km,fr,en",
    },
    new Country()
    {
        Name = "Cameroon",
        Alpha2Code = "CM",
        PhoneCode = "+237",
        LanguageCodes = "en-CM,fr-CM",
    },
    new Country()
    {
        Supported = true,
        Name = "Canada",
        Alpha2Code = "CA",
        PhoneCode = "+1",
        LanguageCodes = "en-CA,fr-CA,iu",
    },
    new Country()
    {
        Name = "Cape Verde",
        Alpha2Code = "CV",
        PhoneCode = "+238",
        LanguageCodes = "pt-CV",
    },
    new Country()
    {
        Name = "Cayman Islands",
        Alpha2Code = "KY",
        PhoneCode = "+1-345",
        LanguageCodes = "en-KY",
    },
    new Country()
    {
        Name = "Central African Republic",
        Alpha2Code = "CF",
        PhoneCode = "+236",
        LanguageCodes = "fr-CF,sg,ln,kg",
    },
    new Country()
    {
        Name = "Chad",
        Alpha2Code = "TD",
        PhoneCode = "+235",
        LanguageCodes = "fr-TD,ar-TD,sre",
    },
    new Country()
    {
        Name = "Chile",
        Alpha2Code = "CL",
        PhoneCode = "+56",
        LanguageCodes = "es-CL",
    },
    new Country()
    {
        Name = "China",
        Alpha2Code = "CN",
        PhoneCode = "+86",
        LanguageCodes = "zh-CN,yue,wuu,dta,ug,za",
    },
    new Country()
    {
        Name = "Christmas Island",
        Alpha2Code = "CX",
        PhoneCode = "+61",
        LanguageCodes = "en,zh,ms-CC",
    },
    new Country()
    {
        Name = "Cocos Islands",
        Alpha2Code = "CC",
        PhoneCode = "+61",
        LanguageCodes = "ms-CC,en",
    },
    new Country()
    {
        Name = "Colombia",
        Alpha2Code = "CO",
        PhoneCode = "+57",
        LanguageCodes = "es-CO",
    },
    new Country()
    {
        Name = "Comoros",
        Alpha2Code = "KM",
        PhoneCode = "+269",
        LanguageCodes = "ar,fr-KM",
    },
    new Country()
    {
        Name = "Cook Islands",
        Alpha2Code = "CK",
        PhoneCode = "+682",
        LanguageCodes = "en-CK,mi",
    },
    new Country()
    {
        Name = "Costa Rica",
        Alpha2Code = "CR",
        PhoneCode = "+506",
        LanguageCodes = "es-CR,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Croatia",
        Alpha2Code = "HR",
        PhoneCode = "+385",
        LanguageCodes = "hr-HR,sr",
    },
    new Country()
    {
        Name = "Cuba",
        Alpha2Code = "CU",
        PhoneCode = "+53",
        LanguageCodes = "es-CU",
    },
    new Country()
    {
        Name = "Curacao",
        Alpha2Code = "CW",
        PhoneCode = "+599",
        LanguageCodes = "nl,pap",
    },
    new Country()
    {
        Supported = true,
        Name = "Cyprus",
        Alpha2Code = "CY",
        PhoneCode = "+357",
        LanguageCodes = "el-CY,tr-CY,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Czech Republic",
        Alpha2Code = "CZ",
        PhoneCode = "+420",
        LanguageCodes = "cs,sk",
    },
    new Country()
    {
        Name = "Democratic Republic of the Congo",
        Alpha2Code = "CD",
        PhoneCode = "+243",
        LanguageCodes = "fr-CD,ln,kg",
    },
    new Country()
    {
        Supported = true,
        Name = "Denmark",
        Alpha2Code = "DK",
        PhoneCode = "+45",
        LanguageCodes = "da-DK,en,fo,de-DK",
    },
    new Country()
    {
        Name = "Djibouti",
        Alpha2Code = "DJ",
        PhoneCode = "+253",
        LanguageCodes = "fr-DJ,ar,so-DJ,aa",
    },
    new Country()
    {
        Name = "Dominica",
        Alpha2Code = "DM",
        PhoneCode = "+1-767",
        LanguageCodes = "en-DM",
    },
    new Country()
    {
        Name = "Dominican Republic",
        Alpha2Code = "DO",
        PhoneCode = "+1-809",
        LanguageCodes = "es-DO",
    },
    new Country()
    {
        Name = "East Timor",
        Alpha2Code = "TL",
        PhoneCode = "+670",
        LanguageCodes = "tet,pt-TL,id,en",
    },
    new Country()
    {
        Name = "Ecuador",
        Alpha2Code = "EC",
        PhoneCode = "+593",
        LanguageCodes = "es-EC",
    },
    new Country()
    {
        Name = "Egypt",
        Alpha2Code = "EG",
        PhoneCode = "+20",
        LanguageCodes = "ar-EG,en,fr",
    },
    new Country()
    {
        Name = "El Salvador",
        Alpha2Code = "SV",
        PhoneCode = "+503",
        LanguageCodes = "es-SV",
    },
    new Country()
    {
        Name = "Equatorial Guinea",
        Alpha2Code = "GQ",
        PhoneCode = "+240",
        LanguageCodes = "es-GQ,fr",
    },
    new Country()
    {
        Name = "Eritrea",
        Alpha2Code = "ER",
        PhoneCode = "+291",
        LanguageCodes = "aa-ER,ar,tig,kun,ti-ER",
    },
    new Country()
    {
        Supported = true,
        Name = "Estonia",
        Alpha2Code = "EE",
        PhoneCode = "+372",
        LanguageCodes = "et,ru",
    },
    new Country()
    {
        Name = "Ethiopia",
        Alpha2Code = "ET",
        PhoneCode = "+251",
        LanguageCodes = "am,en-ET,om-ET,ti-ET,so-ET,sid",
    },
    new Country()
    {
        Name = "Falkland Islands",
        Alpha2Code = "FK",
        PhoneCode = "+500",
        LanguageCodes = "en-FK",
    },
    new Country()
    {
        Name = "Faroe Islands",
        Alpha2Code = "FO",
        PhoneCode = "+298",
        LanguageCodes = "fo,da-FO",
    },
    new Country()
    {
        Name = "Fiji",
        Alpha2Code = "FJ",
        PhoneCode = "+679",
        LanguageCodes = "en-FJ,fj",
    },
    new Country()
    {
        Supported = true,
        Name = "Finland",
        Alpha2Code = "FI",
        PhoneCode = "+358",
        LanguageCodes = "fi-FI,sv-FI,smn",
    },
    new Country()
    {
        Supported = true,
        Name = "France",
        Alpha2Code = "FR",
        PhoneCode = "+33",
        LanguageCodes = "fr-FR,frp,br,co,ca,eu,oc",
    },
    new Country()
    {
        Name = "French Polynesia",
        Alpha2Code = "PF",
        PhoneCode = "+689",
        LanguageCodes = "fr-PF,ty",
    },
    new Country()
    {
        Name = "Gabon",
        Alpha2Code = "GA",
        PhoneCode = "+241",
        LanguageCodes = "fr-GA",
    },
    new Country()
    {
        Name = "Gambia",
        Alpha2Code = "GM",
        PhoneCode = "+220",
        LanguageCodes = "en-GM,mnk,wof,wo,ff",
    },
    new Country()
    {
        Name = "Georgia",
        Alpha2Code = "GE",
        PhoneCode = "+995",
        LanguageCodes = "ka,ru,hy,az",
    },
    new Country()
    {
        Name = "Germany",
        Alpha2Code = "DE",
        PhoneCode = "+49",
        LanguageCodes = "de",
    },
    new Country()
    {
        Name = "Ghana",
        Alpha2Code = "GH",
        PhoneCode = "+233",
        LanguageCodes = "en-GH,ak,ee,tw",
    },
    new Country()
    {
        Name = "Gibraltar",
        Alpha2Code = "GI",
        PhoneCode = "+350",
        LanguageCodes = "en-GI,es,it,pt",
    },
    new Country()
    {
        Name = "Greece",
        Alpha2Code = "GR",
        PhoneCode = "+30",
        LanguageCodes = "el-GR,en,fr",
    },
    new Country()
    {
        Name = "Greenland",
        Alpha2Code = "GL",
        PhoneCode = "+299",
        LanguageCodes = "kl,da-GL,en",
    },
    new Country()
    {
        Name = "Grenada",
        Alpha2Code = "GD",
        PhoneCode = "+1-473",
        LanguageCodes = "en-GD",
    },
    new Country()
    {
        Name = "Guam",
        Alpha2Code = "GU",
        PhoneCode = "+1-671",
        LanguageCodes = "en-GU,ch-GU",
    },
    new Country()
    {
        Name = "Guatemala",
        Alpha2Code = "GT",
        PhoneCode = "+502",
        LanguageCodes = "es-GT",
    },
    new Country()
    {
        Name = "Guernsey",
        Alpha2Code = "GG",
        PhoneCode = "+44-1481",
        LanguageCodes = "en,fr",
    },
    new Country()
    {
        Name = "Guinea",
        Alpha2Code = "GN",
        PhoneCode = "+224",
        LanguageCodes = "fr-GN",
    },
    new Country()
    {
        Name = "Guinea-Bissau",
        Alpha2Code = "GW",
        PhoneCode = "+245",
        LanguageCodes = "pt-GW,pov",
    },
    new Country()
    {
        Name = "Guyana",
        Alpha2Code = "GY",
        PhoneCode = "+592",
        LanguageCodes = "en-GY",
    },
    new Country()
    {
        Name = "Haiti",
        Alpha2Code = "HT",
        PhoneCode = "+509",
        LanguageCodes = "ht,fr-HT",
    },
    new Country()
    {
        Name = "Honduras",
        Alpha2Code = "HN",
        PhoneCode = "+504",
        LanguageCodes = "es-HN",
    },
    new Country()
    {
        Name = "Hong Kong",
        Alpha2Code = "HK",
        PhoneCode = "+852",
        LanguageCodes = "zh-HK,yue,zh,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Hungary",
        Alpha2Code = "HU",
        PhoneCode = "+36",
        LanguageCodes = "hu-HU",
    },
    new Country()
    {
        Supported = true,
        Name = "Iceland",
        Alpha2Code = "IS",
        PhoneCode = "+354",
        LanguageCodes = "is,en,de,da,sv,no",
    },
    new Country()
    {
        Name = "India",
        Alpha2Code = "IN",
        PhoneCode = "+91",
        LanguageCodes = "en-IN,hi,bn,te,mr,ta,ur,gu,kn,ml,or,pa,as,bh,sat,ks,ne,sd,kok,doi,mni,sit,sa,fr,lus,inc",
    },
    new Country()
    {
        Name = "Indonesia",
        Alpha2Code = "ID",
        PhoneCode = "+62",
        LanguageCodes = "id,en,nl,jv",
    },
    new Country()
    {
        Name = "Iran",
        Alpha2Code = "IR",
        PhoneCode = "+98",
        LanguageCodes = "fa-IR,ku",
    },
    new Country()
    {
        Name = "Iraq",
        Alpha2Code = "IQ",
        PhoneCode = "+964",
        LanguageCodes = "ar-IQ,ku,hy",
    },
    new Country()
    {
        Supported = true,
        LoginApp = true,
        Name = "Ireland",
        Alpha2Code = "IE",
        PhoneCode = "+353",
        LanguageCodes = "en-IE,ga-IE",
    },
    new Country()
    {
        Supported = true,
        Name = "Isle of Man",
        Alpha2Code = "IM",
        PhoneCode = "+44-1624",
        LanguageCodes = "en,gv",
    },
    new Country()
    {
        Name = "Israel",
        Alpha2Code = "IL",
        PhoneCode = "+972",
        LanguageCodes = "he,ar-IL,en-IL,",
    },
    new Country()
    {
        Supported = true,
        Name = "Italy",
        Alpha2Code = "IT",
        PhoneCode = "+39",
        LanguageCodes = "it-IT,de-IT,fr-IT,sc,ca,co,sl",
    },
    new Country()
    {
        Name = "Ivory Coast",
        Alpha2Code = "CI",
        PhoneCode = "+225",
        LanguageCodes = "fr-CI",
    },
    new Country()
    {
        Name = "Jamaica",
        Alpha2Code = "JM",
        PhoneCode = "+1-876",
        LanguageCodes = "en-JM",
    },
    new Country()
    {
        Name = "Japan",
        Alpha2Code = "JP",
        PhoneCode = "+81",
        LanguageCodes = "ja",
    },
    new Country()
    {
        Name = "Jersey",
        Alpha2Code = "JE",
        PhoneCode = "+44-1534",
        LanguageCodes = "en,pt",
    },
    new Country()
    {
        Name = "Jordan",
        Alpha2Code = "JO",
        PhoneCode = "+962",
        LanguageCodes = "ar-JO,en",
    },
    new Country()
    {
        Name = "Kazakhstan",
        Alpha2Code = "KZ",
        PhoneCode = "+7",
        LanguageCodes = "kk,ru",
    },
    new Country()
    {
        Name = "Kenya",
        Alpha2Code = "KE",
        PhoneCode = "+254",
        LanguageCodes = "en-KE,sw-KE",
    },
    new Country()
    {
        Name = "Kiribati",
        Alpha2Code = "KI",
        PhoneCode = "+686",
        LanguageCodes = "en-KI,gil",
    },
    new Country()
    {
        Name = "Kuwait",
        Alpha2Code = "KW",
        PhoneCode = "+965",
        LanguageCodes = "ar-KW,en",
    },
    new Country()
    {
        Name = "Kyrgyzstan",
        Alpha2Code = "KG",
        PhoneCode = "+996",
        LanguageCodes = "ky,uz,ru",
    },
    new Country()
    {
        Name = "Laos",
        Alpha2Code = "LA",
        PhoneCode = "+856",
        LanguageCodes = "lo,fr,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Latvia",
        Alpha2Code = "LV",
        PhoneCode = "+371",
        LanguageCodes = "lv,ru,lt",
    },
    new Country()
    {
        Name = "Lebanon",
        Alpha2Code = "LB",
        PhoneCode = "+961",
        LanguageCodes = "ar-LB,fr-LB,en,hy",
    },
    new Country()
    {
        Name = "Lesotho",
        Alpha2Code = "LS",
        PhoneCode = "+266",
        LanguageCodes = "en-LS,st,zu,xh",
    },
    new Country()
    {
        Name = "Liberia",
        Alpha2Code = "LR",
        PhoneCode = "+231",
        LanguageCodes = "en-LR",
    },
    new Country()
    {
        Name = "Libya",
        Alpha2Code = "LY",
        PhoneCode = "+218",
        LanguageCodes = "ar-LY,it,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Liechtenstein",
        Alpha2Code = "LI",
        PhoneCode = "+423",
        LanguageCodes = "de-LI",
    },
    new Country()
    {
        Supported = true,
        Name = "Lithuania",
        Alpha2Code = "LT",
        PhoneCode = "+370",
        LanguageCodes = "lt,ru,pl",
    },
    new Country()
    {
        Supported = true,
        Name = "Luxembourg",
        Alpha2Code = "LU",
        PhoneCode = "+352",
        LanguageCodes = "lb,de-LU,fr-LU",
    },
    new Country()
    {
        Name = "Macau",
        Alpha2Code = "MO",
        PhoneCode = "+853",
        LanguageCodes = "zh,zh-MO,pt",
    },
    new Country()
    {
        Name = "Macedonia",
        Alpha2Code = "MK",
        PhoneCode = "+389",
        LanguageCodes = "mk,sq,tr,rmm,sr",
    },
    new Country()
    {
        Name = "Madagascar",
        Alpha2Code = "MG",
        PhoneCode = "+261",
        LanguageCodes = "fr-MG,mg",
    },
    new Country()
    {
        Name = "Malawi",
        Alpha2Code = "MW",
        PhoneCode = "+265",
        LanguageCodes = "ny,yao,tum,swk",
    },
    new Country()
    {
        Name = "Malaysia",
        Alpha2Code = "MY",
        PhoneCode = "+60",
        LanguageCodes = "ms-MY,en,zh,ta,te,ml,pa,th",
    },
    new Country()
    {
        Name = "Maldives",
        Alpha2Code = "MV",
        PhoneCode = "+960",
        LanguageCodes = "dv,en",
    },
    new Country()
    {
        Name = "Mali",
        Alpha2Code = "ML",
        PhoneCode = "+223",
        LanguageCodes = "fr-ML,bm",
    },
    new Country()
    {
        Supported = true,
        Name = "Malta",
        Alpha2Code = "MT",
        PhoneCode = "+356",
        LanguageCodes = "mt,en-MT",
    },
    new Country()
    {
        Name = "Marshall Islands",
        Alpha2Code = "MH",
        PhoneCode = "+692",
        LanguageCodes = "mh,en-MH",
    },
    new Country()
    {
        Name = "Mauritania",
        Alpha2Code = "MR",
        PhoneCode = "+222",
        LanguageCodes = "ar-MR,fuc,snk,fr,mey,wo",
    },
    new Country()
    {
        Name = "Mauritius",
        Alpha2Code = "MU",
        PhoneCode = "+230",
        LanguageCodes = "en-MU,bho,fr",
    },
    new Country()
    {
        Name = "Mayotte",
        Alpha2Code = "YT",
        PhoneCode = "+262",
        LanguageCodes = "fr-YT",
    },
    new Country()
    {
        Supported = true,
        Name = "Mexico",
        Alpha2Code = "MX",
        PhoneCode = "+52",
        LanguageCodes = "es-MX",
    },
    new Country()
    {
        Name = "Micronesia",
        Alpha2Code = "FM",
        PhoneCode = "+691",
        LanguageCodes = "en-FM,chk,pon,yap,kos,uli,woe,nkr,kpg",
    },
    new Country()
    {
        Name = "Moldova",
        Alpha2Code = "MD",
        PhoneCode = "+373",
        LanguageCodes = "ro,ru,gag,tr",
    },
    new Country()
    {
        Supported = true,
        Name = "Monaco",
        Alpha2Code = "MC",
        PhoneCode = "+377",
        LanguageCodes = "fr-MC,en,it",
    },
    new Country()
    {
        Name = "Mongolia",
        Alpha2Code = "MN",
        PhoneCode = "+976",
        LanguageCodes = "mn,ru",
    },
    new Country()
    {
        Name = "Montenegro",
        Alpha2Code = "ME",
        PhoneCode = "+382",
        LanguageCodes = "sr,hu,bs,sq,hr,rom",
    },
    new Country()
    {
        Name = "Montserrat",
        Alpha2Code = "MS",
        PhoneCode = "+1-664",
        LanguageCodes = "en-MS",
    },
    new Country()
    {
        Name = "Morocco",
        Alpha2Code = "MA",
        PhoneCode = "+212",
        LanguageCodes = "ar-MA,fr",
    },
    new Country()
    {
        Name = "Mozambique",
        Alpha2Code = "MZ",
        PhoneCode = "+258",
        LanguageCodes = "pt-MZ,vmw",
    },
    new Country()
    {
        Name = "Myanmar",
        Alpha2Code = "MM",
        PhoneCode = "+95",
        LanguageCodes = "my",
    },
    new Country()
    {
        Name = "Namibia",
        Alpha2Code = "NA",
        PhoneCode = "+264",
        LanguageCodes = "en-NA,af,de,hz,naq",
    },
    new Country()
    {
        Name = "Nauru",
        Alpha2Code = "NR",
        PhoneCode = "+674",
        LanguageCodes = "na,en-NR",
    },
    new Country()
    {
        Name = "Nepal",
        Alpha2Code = "NP",
        PhoneCode = "+977",
        LanguageCodes = "ne,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Netherlands",
        Alpha2Code = "NL",
        PhoneCode = "+31",
        LanguageCodes = "nl-NL,fy-NL",
    },
    new Country()
    {
        Name = "Netherlands Antilles",
        Alpha2Code = "AN",
        PhoneCode = "+599",
        LanguageCodes = "nl-AN,en,es",
    },
    new Country()
    {
        Name = "New Caledonia",
        Alpha2Code = "NC",
        PhoneCode = "+687",
        LanguageCodes = "fr-NC",
    },
    new Country()
    {
        Supported = true,
        Name = "New Zealand",
        Alpha2Code = "NZ",
        PhoneCode = "+64",
        LanguageCodes = "en-NZ,mi",
    },
    new Country()
    {
        Name = "Nicaragua",
        Alpha2Code = "NI",
        PhoneCode = "+505",
        LanguageCodes = "es-NI,en",
    },
    new Country()
    {
        Name = "Niger",
        Alpha2Code = "NE",
        PhoneCode = "+227",
        LanguageCodes = "fr-NE,ha,kr,dje",
    },
    new Country()
    {
        Name = "Nigeria",
        Alpha2Code = "NG",
        PhoneCode = "+234",
        LanguageCodes = "en-NG,ha,yo,ig,ff",
    },
    new Country()
    {
        Name = "Niue",
        Alpha2Code = "NU",
        PhoneCode = "+683",
        LanguageCodes = "niu,en-NU",
    },
    new Country()
    {
        Name = "North Korea",
        Alpha2Code = "KP",
        PhoneCode = "+850",
        LanguageCodes = "ko-KP",
    },
    new Country()
    {
        Name = "Northern Mariana Islands",
        Alpha2Code = "MP",
        PhoneCode = "+1-670",
        LanguageCodes = "fil,tl,zh,ch-MP,en-MP",
    },
    new Country()
    {
        Supported = true,
        Name = "Norway",
        Alpha2Code = "NO",
        PhoneCode = "+47",
        LanguageCodes = "no,nb,nn,se,fi",
    },
    new Country()
    {
        Name = "Oman",
        Alpha2Code = "OM",
        PhoneCode = "+968",
        LanguageCodes = "ar-OM,en,bal,ur",
    },
    new Country()
    {
        Name = "Pakistan",
        Alpha2Code = "PK",
        PhoneCode = "+92",
        LanguageCodes = "ur-PK,en-PK,pa,sd,ps,brh",
    },
    new Country()
    {
        Name = "Palau",
        Alpha2Code = "PW",
        PhoneCode = "+680",
        LanguageCodes = "pau,sov,en-PW,tox,ja,fil,zh",
    },
    new Country()
    {
        Name = "Palestine",
        Alpha2Code = "PS",
        PhoneCode = "+970",
        LanguageCodes = "ar-PS",
    },
    new Country()
    {
        Name = "Panama",
        Alpha2Code = "PA",
        PhoneCode = "+507",
        LanguageCodes = "es-PA,en",
    },
    new Country()
    {
        Name = "Papua New Guinea",
        Alpha2Code = "PG",
        PhoneCode = "+675",
        LanguageCodes = "en-PG,ho,meu,tpi",
    },
    new Country()
    {
        Name = "Paraguay",
        Alpha2Code = "PY",
        PhoneCode = "+595",
        LanguageCodes = "es-PY,gn",
    },
    new Country()
    {
        Name = "Peru",
        Alpha2Code = "PE",
        PhoneCode = "+51",
        LanguageCodes = "es-PE,qu,ay",
    },
    new Country()
    {
        Name = "Philippines",
        Alpha2Code = "PH",
        PhoneCode = "+63",
        LanguageCodes = "tl,en-PH,fil",
    },
    new Country()
    {
        Name = "Pitcairn",
        Alpha2Code = "PN",
        PhoneCode = "+64",
        LanguageCodes = "en-PN",
    },
    new Country()
    {
        Supported = true,
        Name = "Poland",
        Alpha2Code = "PL",
        PhoneCode = "+48",
        LanguageCodes = "pl",
    },
    new Country()
    {
        Supported = true,
        Name = "Portugal",
        Alpha2Code = "PT",
        PhoneCode = "+351",
        LanguageCodes = "pt-PT,mwl",
    },
    new Country()
    {
        Name = "Puerto Rico",
        Alpha2Code = "PR",
        PhoneCode = "+1-787",
        LanguageCodes = "en-PR,es-PR",
    },
    new Country()
    {
        Name = "Qatar",
        Alpha2Code = "QA",
        PhoneCode = "+974",
        LanguageCodes = "ar-QA,es",
    },
    new Country()
    {
        Name = "Republic of the Congo",
        Alpha2Code = "CG",
        PhoneCode = "+242",
        LanguageCodes = "fr-CG,kg,ln-CG",
    },
    new Country()
    {
        Name = "Reunion",
        Alpha2Code = "RE",
        PhoneCode = "+262",
        LanguageCodes = "fr-RE",
    },
    new Country()
    {
        Supported = true,
        Name = "Romania",
        Alpha2Code = "RO",
        PhoneCode = "+40",
        LanguageCodes = "ro,hu,rom",
    },
    new Country()
    {
        Name = "Russia",
        Alpha2Code = "RU",
        PhoneCode = "+7",
        LanguageCodes = "ru,tt,xal,cau,ady,kv,ce,tyv,cv,udm,tut,mns,bua,myv,mdf,chm,ba,inh,tut,kbd,krc,ava,sah,nog",
    },
    new Country()
    {
        Name = "Rwanda",
        Alpha2Code = "RW",
        PhoneCode = "+250",
        LanguageCodes = "rw,en-RW,fr-RW,sw",
    },
    new Country()
    {
        Name = "Saint Barthelemy",
        Alpha2Code = "BL",
        PhoneCode = "+590",
        LanguageCodes = "fr",
    },
    new Country()
    {
        Name = "Saint Helena",
        Alpha2Code = "SH",
        PhoneCode = "+290",
        LanguageCodes = "en-SH",
    },
    new Country()
    {
        Name = "Saint Kitts and Nevis",
        Alpha2Code = "KN",
        PhoneCode = "+1-869",
        LanguageCodes = "en-KN",
    },
    new Country()
    {
        Name = "Saint Lucia",
        Alpha2Code = "LC",
        PhoneCode = "+1-758",
        LanguageCodes = "en-LC",
    },
    new Country()
    {
        Name = "Saint Martin",
        Alpha2Code = "MF",
        PhoneCode = "+590",
        LanguageCodes = "fr",
    },
    new Country()
    {
        Name = "Saint Vincent and the Grenadines",
        Alpha2Code = "VC",
        PhoneCode = "+1-784",
        LanguageCodes = "en-VC,fr",
    },
    new Country()
    {
        Name = "Samoa",
        Alpha2Code = "WS",
        PhoneCode = "+685",
        LanguageCodes = "sm,en-WS",
    },
    new Country()
    {
        Name = "San Marino",
        Alpha2Code = "SM",
        PhoneCode = "+378",
        LanguageCodes = "it-SM",
    },
    new Country()
    {
        Name = "Sao Tome and Principe",
        Alpha2Code = "ST",
        PhoneCode = "+239",
        LanguageCodes = "pt-ST",
    },
    new Country()
    {
        Name = "Saudi Arabia",
        Alpha2Code = "SA",
        PhoneCode = "+966",
        LanguageCodes = "ar-SA",
    },
    new Country()
    {
        Name = "Senegal",
        Alpha2Code = "SN",
        PhoneCode = "+221",
        LanguageCodes = "fr-SN,wo,fuc,mnk",
    },
    new Country()
    {
        Name = "Serbia",
        Alpha2Code = "RS",
        PhoneCode = "+381",
        LanguageCodes = "sr,hu,bs,rom",
    },
    new Country()
    {
        Name = "Seychelles",
        Alpha2Code = "SC",
        PhoneCode = "+248",
        LanguageCodes = "en-SC,fr-SC",
    },
    new Country()
    {
        Name = "Sierra Leone",
        Alpha2Code = "SL",
        PhoneCode = "+232",
        LanguageCodes = "en-SL,men,tem",
    },
    new Country()
    {
        Name = "Singapore",
        Alpha2Code = "SG",
        PhoneCode = "+65",
        LanguageCodes = "cmn,en-SG,ms-SG,ta-SG,zh-SG",
    },
    new Country()
    {
        Name = "Sint Maarten",
        Alpha2Code = "SX",
        PhoneCode = "+1-721",
        LanguageCodes = "nl,en",
    },
    new Country()
    {
        Supported = true,
        Name = "Slovakia",
        Alpha2Code = "SK",
        PhoneCode = "+421",
        LanguageCodes = "sk,hu",
    },
    new Country()
    {
        Supported = true,
        Name = "Slovenia",
        Alpha2Code = "SI",
        PhoneCode = "+386",
        LanguageCodes = "sl,sh",
    },
    new Country()
    {
        Name = "Solomon Islands",
        Alpha2Code = "SB",
        PhoneCode = "+677",
        LanguageCodes = "en-SB,tpi",
    },
    new Country()
    {
        Name = "Somalia",
        Alpha2Code = "SO",
        PhoneCode = "+252",
        LanguageCodes = "so-SO,ar-SO,it,en-SO",
    },
    new Country()
    {
        Supported = true,
        Name = "South Africa",
        Alpha2Code = "ZA",
        PhoneCode = "+27",
        LanguageCodes = "zu,xh,af,nso,en-ZA,tn,st,ts,ss,ve,nr",
    },
    new Country()
    {
        Supported = true,
        Name = "South Korea",
        Alpha2Code = "KR",
        PhoneCode = "+82",
        LanguageCodes = "ko-KR,en",
    },
    new Country()
    {
        Name = "South Sudan",
        Alpha2Code = "SS",
        PhoneCode = "+211",
        LanguageCodes = "en",
    },
    new Country()
    {
        Supported = true,
        Name = "Spain",
        Alpha2Code = "ES",
        PhoneCode = "+34",
        LanguageCodes = "es-ES,ca,gl,eu,oc",
    },
    new Country()
    {
        Name = "Sri Lanka",
        Alpha2Code = "LK",
        PhoneCode = "+94",
        LanguageCodes = "si,ta,en",
    },
    new Country()
    {
        Name = "Sudan",
        Alpha2Code = "SD",
        PhoneCode = "+249",
        LanguageCodes = "ar-SD,en,fia",
    },
    new Country()
    {
        Name = "Suriname",
        Alpha2Code = "SR",
        PhoneCode = "+597",
        LanguageCodes = "nl-SR,en,srn,hns,jv",
    },
    new Country()
    {
        Name = "Swaziland",
        Alpha2Code = "SZ",
        PhoneCode = "+268",
        LanguageCodes = "en-SZ,ss-SZ",
    },
    new Country()
    {
        Supported = true,
        Name = "Sweden",
        Alpha2Code = "SE",
        PhoneCode = "+46",
        LanguageCodes = "sv-SE,se,sma,fi-SE",
    },
    new Country()
    {
        Supported = true,
        Name = "Switzerland",
        Alpha2Code = "CH",
        PhoneCode = "+41",
        LanguageCodes = "de-CH,fr-CH,it-CH,rm",
    },
    new Country()
    {
        Name = "Syria",
        Alpha2Code = "SY",
        PhoneCode = "+963",
        LanguageCodes = "ar-SY,ku,hy,arc,fr,en",
    },
    new Country()
    {
        Name = "Taiwan",
        Alpha2Code = "TW",
        PhoneCode = "+886",
        LanguageCodes = "zh-TW,zh,nan,hak",
    },
    new Country()
    {
        Name = "Tajikistan",
        Alpha2Code = "TJ",
        PhoneCode = "+992",
        LanguageCodes = "tg,ru",
    },
    new Country()
    {
        Name = "Tanzania",
        Alpha2Code = "TZ",
        PhoneCode = "+255",
        LanguageCodes = "sw-TZ,en,ar",
    },
    new Country()
    {
        Name = "Thailand",
        Alpha2Code = "TH",
        PhoneCode = "+66",
        LanguageCodes = "th,en",
    },
    new Country()
    {
        Name = "Togo",
        Alpha2Code = "TG",
        PhoneCode = "+228",
        LanguageCodes = "fr-TG,ee,hna,kbp,dag,ha",
    },
    new Country()
    {
        Name = "Tokelau",
        Alpha2Code = "TK",
        PhoneCode = "+690",
        LanguageCodes = "tkl,en-TK",
    },
    new Country()
    {
        Name = "Tonga",
        Alpha2Code = "TO",
        PhoneCode = "+676",
        LanguageCodes = "to,en-TO",
    },
    new Country()
    {
        Name = "Trinidad and Tobago",
        Alpha2Code = "TT",
        PhoneCode = "+1-868",
        LanguageCodes = "en-TT,hns,fr,es,zh",
    },
    new Country()
    {
        Supported = true,
        Name = "Tunisia",
        Alpha2Code = "TN",
        PhoneCode = "+216",
        LanguageCodes = "ar-TN,fr",
    },
    new Country()
    {
        Name = "Turkey",
        Alpha2Code = "TR",
        PhoneCode = "+90",
        LanguageCodes = "tr-TR,ku,diq,az,av",
    },
    new Country()
    {
        Name = "Turkmenistan",
        Alpha2Code = "TM",
        PhoneCode = "+993",
        LanguageCodes = "tk,ru,uz",
    },
    new Country()
    {
        Name = "Turks and Caicos Islands",
        Alpha2Code = "TC",
        PhoneCode = "+1-649",
        LanguageCodes = "en-TC",
    },
    new Country()
    {
        Name = "Tuvalu",
        Alpha2Code = "TV",
        PhoneCode = "+688",
        LanguageCodes = "tvl,en,sm,gil",
    },
    new Country()
    {
        Name = "U.S. Virgin Islands",
        Alpha2Code = "VI",
        PhoneCode = "+1-340",
        LanguageCodes = "en-VI",
    },
    new Country()
    {
        Name = "Uganda",
        Alpha2Code = "UG",
        PhoneCode = "+256",
        LanguageCodes = "en-UG,lg,sw,ar",
    },
    new Country()
    {
        Supported = true,
        Name = "Ukraine",
        Alpha2Code = "UA",
        PhoneCode = "+380",
        LanguageCodes = "uk,ru-UA,rom,pl,hu",
    },
    new Country()
    {
        Name = "United Arab Emirates",
        Alpha2Code = "AE",
        PhoneCode = "+971",
        LanguageCodes = "ar-AE,fa,en,hi,ur",
    },
    new Country()
    {
        Supported = true,
        LoginApp = true,
        Name = "United Kingdom",
        Alpha2Code = "GB",
        PhoneCode = "+44",
        LanguageCodes = "en-GB,cy-GB,gd",
    },
    new Country()
    {
        Supported = true,
        Name = "United States",
        Alpha2Code = "US",
        PhoneCode = "+1",
        LanguageCodes = "en-US,es-US,haw,fr",
    },
    new Country()
    {
        Supported = true,
        Name = "Uruguay",
        Alpha2Code = "UY",
        PhoneCode = "+598",
        LanguageCodes = "es-UY",
    },
    new Country()
    {
        Name = "Uzbekistan",
        Alpha2Code = "UZ",
        PhoneCode = "+998",
        LanguageCodes = "uz,ru,tg",
    },
    new Country()
    {
        Name = "Vanuatu",
        Alpha2Code = "VU",
        PhoneCode = "+678",
        LanguageCodes = "bi,en-VU,fr-VU",
    },
    new Country()
    {
        Supported = true,
        Name = "Vatican",
        Alpha2Code = "VA",
        PhoneCode = "+379",
        LanguageCodes = "la,it,fr",
    },
    new Country()
    {
        Name = "Venezuela",
        Alpha2Code = "VE",
        PhoneCode = "+58",
        LanguageCodes = "es-VE",
    },
    new Country()
    {
        Supported = true,
        Name = "Vietnam",
        Alpha2Code = "VN",
        PhoneCode = "+84",
        LanguageCodes = "vi,en,fr,zh,km",
    },
    new Country()
    {
        Name = "Wallis and Futuna",
        Alpha2Code = "WF",
        PhoneCode = "+681",
        LanguageCodes = "wls,fud,fr-WF",
    },
    new Country()
    {
        Name = "Western Sahara",
        Alpha2Code = "EH",
        PhoneCode = "+212",
        LanguageCodes = "ar,mey",
    },
    new Country()
    {
        Name = "Yemen",
        Alpha2Code = "YE",
        PhoneCode = "+967",
        LanguageCodes = "ar-YE",
    },
    new Country()
    {
        Name = "Zambia",
        Alpha2Code = "ZM",
        PhoneCode = "+260",
        LanguageCodes = "en-ZM,bem,loz,lun,lue,ny,toi",
    },
    new Country()
    {
        Name = "Zimbabwe",
        Alpha2Code = "ZW",
        PhoneCode = "+263",
        LanguageCodes = "en-ZW,sn,nr,nd",
    }
};

    /// <summary>
    /// Returns the shared table itself, with no copy and no filtering, so entries are in the order
    /// they were declared. Callers that want only some countries, such as those with Supported set,
    /// have to filter the result themselves. Because the list stays the same object, code that
    /// needs a list it can change without touching other callers should copy it first.
    /// </summary>
    public static List<Country> CountryList()
    {
        // The returned reference is the static field, so adding, removing or replacing entries
        // through it changes the table for the rest of the process. For example, after
        // CountryList().RemoveAt(0), later calls no longer see Afghanistan at the front. Country
        // objects are shared the same way, so setting a property on one returned entry changes it
        // for every caller. If a caller matches a number such as "+441481..." by prefix after
        // removing hyphens, both "+44" (United Kingdom) and "+441481" (Guernsey) match, and only a
        // longest-prefix rule would pick Guernsey.
        return _CountryList;
    }
}
