/// <summary>
/// Media information as ffprobe prints it with -print_format json -show_format.
/// </summary>
public class ProbeInfo
{
    public Format format;

    /// <summary>
    /// The container section of the probe.
    /// </summary>
    public class Format
    {
        /// <summary>Length in seconds.</summary>
        public float Duration;
    }
}
