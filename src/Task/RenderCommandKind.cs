/*
 * Lists the four command kinds the render worker dispatches on.
 */
namespace PELBEZA.Controls.LineChart.Task
{
    public enum RenderCommandKind
    {
        UpdateRender,
        RefreshRender,
        Clear,
        Resize
    }
}
