/*
 * Lists the three ways a line can be drawn: Pixel, Line, Dots.
 */
namespace PELBEZA.Controls.LineChart
{
    public enum LineDrawingKind
    {
        Pixel,
        Line,
        Dots
    }
}
