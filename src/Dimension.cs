/// <summary>
/// A width (x) and height (y) in pixels, e.g. for UIWidget.SetDimensions.
/// </summary>
public class Dimension
{
    public int x;
    public int y;

    public Dimension()
    {
    }

    public Dimension(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
