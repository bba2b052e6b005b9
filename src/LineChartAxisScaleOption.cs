/*
 * Lists five axis scale options, one manual and four automatic.
 */
namespace PELBEZA.Controls.LineChart
{
    public enum LineChartAxisScaleOption
    {
        Manually,
        Auto,
        AutoEnlargement,
        AutoEnlargementRound,
        AutoEnlargementFixedStepLength
    }
}
