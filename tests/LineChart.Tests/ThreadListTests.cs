/*
 * Stresses ThreadList from two threads: concurrent adds must lose no items, and enumerating while
 * another thread adds must neither throw nor return items out of order.
 */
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
        // The barrier releases both threads together so that their adds overlap.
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

    [Fact]
    public void Enumeration_WhileAnotherThreadAddsDoesNotThrow()
    {
      ThreadList<int> jList = new ThreadList<int>();
      bool jDone = false;
      Thread jWriter = new Thread(() =>
      {
        for (int i = 0; i < 200000; i++)
          jList.Add(i);
        Volatile.Write(ref jDone, true);
      });

      jWriter.Start();
      while (!Volatile.Read(ref jDone))
      {
        int jCount = 0;
        // With one writer adding in order, each pass must see 0, 1, 2 and so on, with no gaps.
        foreach (int jItem in jList)
          Assert.Equal(jCount++, jItem);
      }
      jWriter.Join();
    }
  }
}
