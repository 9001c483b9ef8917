/*
 * Holds one map entry deserialized by Json.NET, together with UI-only properties that JsonIgnore
 * keeps out of serialization. ProgressText and Transformations both depend on IsAvailable, so a
 * map that is not available shows "0" progress and a grayscale circular image.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using FFImageLoading.Work;
using FFImageLoading.Transformations;
using velvivan.Models.Activities;

namespace velvivan.Models.UserMaps;

public class MapsModel
{
  [JsonProperty("id")]
  public int Id { get; set; }

  [JsonProperty("name")]
  public string? Name { get; set; }

  [JsonProperty("order")]
  public int Order { get; set; }

  [JsonProperty("description")]
  public string? Description { get; set; }

  [JsonProperty("image")]
  public string? Image { get; set; }

  [JsonProperty("category")]
  public int Category { get; set; }

  [JsonProperty("category_id")]
  public int CategoryId { get; set; }

  [JsonProperty("progress")]
  public float? Progress { get; set; }

  [JsonProperty("steps")]
  public List<StepModel>? Steps { get; set; }

  /// <summary>
  /// Both flags stay false when the JSON leaves them out.
  /// </summary>
  [JsonProperty("initialized")]
  public bool Initialized { get; set; } = false;

  [JsonProperty("is_available")]
  public bool IsAvailable { get; set; } = false;

  /// <summary>
  /// IsBusy is local state only and is never read from or written to JSON.
  /// </summary>
  [JsonIgnore]
  public bool IsBusy { get; set; } = false;

  [JsonIgnore]
  public string ProgressText
  {
    get 
    {
      // Progress is treated as a fraction: 0.25 becomes "25", and null becomes "0". Invariant
      // culture keeps the decimal point the same in every locale, and an unavailable map shows "0"
      // whatever its Progress is.
      return (IsAvailable ? ((Progress ?? 0) * 100).ToString(CultureInfo.InvariantCulture) : "0");
    }
  }

  [JsonIgnore]
  public List<ITransformation> Transformations
  {
    get
    {
      // Every call builds a new list, and an unavailable map gets a grayscale transformation after
      // the circle crop.
      if (IsAvailable == false) 
      {
        return [
          new CircleTransformation(),
          new GrayscaleTransformation()
        ];
      }
      else
      {
        return [
          new CircleTransformation(),
        ];
      }
    }
  }
}
