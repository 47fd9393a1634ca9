namespace ELTADEX.Optics.LightField.Lytro.Camera {
  /// <summary>
  /// The camera's identity
  /// </summary>
  public class HardwareInfo {
    /// <summary>
    /// The manufacturer
    /// </summary>
    public string Manufacturer { get; set; }

    /// <summary>
    /// The serial number
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// The build id
    /// </summary>
    public string BuildID { get; set; }

    /// <summary>
    /// The software version
    /// </summary>
    public string SoftwareVersion { get; set; }
  }
}
