/*
 * Names an axis orientation: None, Horizontal or Vertical.
 */
namespace PELBEZA.Controls.LineChart
{
    public enum AxisDirection
    {
        None,
        Horizontal,
        Vertical
    }
}
