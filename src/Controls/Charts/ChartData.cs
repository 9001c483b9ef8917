using SkiaSharp;

namespace velvivan.Controls.Charts;

/// <summary>
/// One slice of a PieChart: its share of the total and its fill colour.
/// </summary>
public class ChartData
{
    public ChartData(float value, SKColor color)
    {
        Value = value;
        Color = color;
    }

    public float Value { get; }

    public SKColor Color { get; }
}
