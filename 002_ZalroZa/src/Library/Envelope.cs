namespace ZalroZa.Library;

/// <summary>
/// Axis-aligned 2D box; Min values are expected to be no greater than Max values.
/// </summary>
public struct Envelope
{
    /// <summary>
    /// The minimum X.
    /// </summary>
    public double MinX;

    /// <summary>
    /// The minimum Y.
    /// </summary>
    public double MinY;

    /// <summary>
    /// The maximum X.
    /// </summary>
    public double MaxX;

    /// <summary>
    /// The maximum Y.
    /// </summary>
    public double MaxY;
}
