using System.Threading;
using PELBEZA.Controls.LineChart;
using Xunit;

namespace LineChart.Tests
{
  public class ThreadListTests
  {
    [Fact]
    public void Add_FromTwoThreadsAtOnceLosesNothing()
    {
      const int jPerThread = 1000000;
      ThreadList<int> jList = new ThreadList<int>();
      Barrier jStart = new Barrier(2);
      ThreadStart jWork = () =>
      {
        jStart.SignalAndWait();
        for (int i = 0; i < jPerThread; i++)
          jList.Add(i);
      };
      Thread jFirst = new Thread(jWork);
      Thread jSecond = new Thread(jWork);

      jFirst.Start();
      jSecond.Start();
      jFirst.Join();
      jSecond.Join();

      Assert.Equal(2 * jPerThread, jList.Count);
    }
  }
}
