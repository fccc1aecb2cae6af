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
