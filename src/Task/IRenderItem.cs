/*
 * Defines what the render worker calls on a chart item (render, clear, resize, then
 * OnRenderUpdated) and exposes the bitmap with its position and size.
 */
namespace PELBEZA.Controls.LineChart.Task
{
    using System.Drawing;
    using System.Windows;

    public interface IRenderItem
    {
        Bitmap ActualImageSource { get; }

        int Image_Height { get; }

        int Image_Width { get; }

        int Image_X { get; }

        int Image_Y { get; }

        void ClearImage();

        void OnRenderUpdated();

        void RefreshChartSize(System.Windows.Point p1, System.Windows.Point p2);

        void Render();
    }
}
