/// <summary>
/// A design whose image is loaded from a URL for display.
/// </summary>
public class Design
{
    public string ImageSrc;
}
