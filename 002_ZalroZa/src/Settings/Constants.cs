namespace ZalroZa.Settings
{
    /// <summary>
    /// Constants shared by the geometry code.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Geometric tolerance in feet (1 mm), just above Revit's own short-curve tolerance.
        /// </summary>
        public const double REVIT_EPS = 0.001 / 0.3048;
    }
}
