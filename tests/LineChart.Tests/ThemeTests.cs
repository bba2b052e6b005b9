/*
 * Checks that the control assembly's compiled WPF resources contain the generic theme as BAML,
 * where WPF looks for the default control styles.
 */
using System.Collections;
using System.IO;
using System.Resources;
using PELBEZA.Controls.LineChart;
using Xunit;

namespace LineChart.Tests
{
  public class ThemeTests
  {
    [Fact]
    public void Assembly_HoldsTheCompiledGenericTheme()
    {
      bool jFound = false;
      Stream jStream = typeof(LineChartAxis).Assembly.GetManifestResourceStream("PELBEZA.Controls.LineChart.g.resources");
      Assert.NotNull(jStream);

      using (ResourceReader jReader = new ResourceReader(jStream))
      {
        IDictionaryEnumerator jEntries = jReader.GetEnumerator();
        while (jEntries.MoveNext())
          jFound |= (string)jEntries.Key == "themes/generic.baml";
      }

      Assert.True(jFound);
    }
  }
}
