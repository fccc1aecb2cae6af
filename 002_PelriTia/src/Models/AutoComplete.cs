/*
 * Models a place-autocomplete reply: a status plus a list of predictions, each with its full
 * description, a place id, highlighted spans, terms, types and a split into main and secondary
 * text. The property names are lower snake case, so a name-based JSON deserializer binds them only
 * while they stay as written or a naming policy maps them.
 */
using Microsoft.Extensions.Configuration.Json;
using PelriTia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json;

namespace PelriTia.Models
{
    public class AutocompleteRequestRespModel
    {
        public string status { get; set; }
        public List<Prediction> predictions { get; set; }
    }

    /// <summary>
    /// One place suggestion; isFav and latLng are set by the app (recent places, "My location"),
    /// not sent by the service.
    /// </summary>
    public class Prediction
    {
        public string description { get; set; }
        public string place_id { get; set; }
        public string reference { get; set; }
        public List<Matched_Substrings> matched_substrings { get; set; }
        public Structured_Formatting structured_formatting { get; set; }
        public List<Term> terms { get; set; }
        public List<string> types { get; set; }
        public bool isFav { get; set; }
        public string latLng { get; set; }
    }

    public class Structured_Formatting
    {
        public string main_text { get; set; }
        public List<Main_Text_Matched_Substrings> main_text_matched_substrings { get; set; }
        public string secondary_text { get; set; }
    }

    /// <summary>
    /// Main_Text_Matched_Substrings and Matched_Substrings have the same offset and length pair but
    /// are separate types, so a value of one cannot be assigned to the other without copying.
    /// </summary>
    public class Main_Text_Matched_Substrings
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class Matched_Substrings
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class Term
    {
        public int offset { get; set; }
        public string value { get; set; }
    }
}
