/*
 * Lists three alignment positions: Minimum, Center and Maximum.
 */
namespace PELBEZA.Controls.LineChart
{
    public enum TextAlignment
    {
        Minimum,
        Center,
        Maximum
    }
}
