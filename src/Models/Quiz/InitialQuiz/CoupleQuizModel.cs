/*
 * Holds one couple quiz score per category, read from JSON, and turns its Value into a fraction
 * and a progress color. The color thresholds apply to that fraction, and every colour except the
 * no-data one falls back to a fixed colour when the app resource is missing.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.InitialQuiz;

public class CoupleQuizModel
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("category")] public int? Category { get; set; }

    [JsonProperty("value")] public int? Value { get; set; }

    [JsonIgnore]
    public float FloatValue
    {
        get
        {
            // A null Value counts as 0, and the score is scaled by 100, so a Value of 68 gives
            // 0.68.
            return (float)((Value ?? 0) / 100f);
        }
    }

    [JsonIgnore]
    public object ColorProgress
    {
        get
        {
            if (Application.Current == null)
                return Colors.Red;
            Application.Current.Resources.TryGetValue("Good", out var colorPositive);
            Application.Current.Resources.TryGetValue("Normal", out var colorNormal);
            Application.Current.Resources.TryGetValue("Bad", out var colorNegative);
            Application.Current.Resources.TryGetValue("NoData", out var colorNoData);
            if (Value == null || Value == 0)
                return colorNoData;
            // For example, 0.68 is not below 0.61 but is below 0.75, so it gets the "Normal"
            // color; 0.80 gets "Good".
            if (this.FloatValue < 0.61f)
                return colorNegative ?? Colors.Red;
            if (this.FloatValue < 0.75f)
                return colorNormal ?? Colors.Yellow;
            return colorPositive ?? Colors.Green;
        }
    }
}
