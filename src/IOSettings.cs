namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Class containing miscelaneous handling.
  /// </summary>
  public sealed class IOSettings
  {
    /// <summary>
    /// Format string to be used for setting analog values
    /// </summary>
    private static string _analogFormat;
    private static string _digitalFormat;

    /// <summary>
    /// Static Constructor
    /// </summary>
    static IOSettings()
    {
      _analogFormat = "f2";
      _digitalFormat = "f0";
    }
    /// <summary>
    /// Format string to be used for setting analog values.
    /// </summary>
    public static string AnalogFormat
    {
      get { return _analogFormat; }
      set { _analogFormat = value; }
    }
    /// <summary>
    /// Format string to be used for setting digital values.
    /// </summary>
    public static string DigitalFormat
    {
      get { return _digitalFormat; }
    }
  }
}
