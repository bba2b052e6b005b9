/*
 * Measures elapsed wall-clock time in milliseconds from a start point, which is set to now on
 * construction or Reset, or passed in.
 */
using System;

namespace PELBEZA.Controls.LineChart
{
    /// <summary>
    /// 计时器
    /// </summary>
    public class StopWatch
    {
        private DateTime startTime;

        public StopWatch()
        {
            // 重新计时。
            this.Reset();
        }

        public StopWatch(DateTime startTime)
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// 计时毫秒数
        /// </summary>
        public double RunTimeMillisecond
        {
            // Uses DateTime.Now, so clock changes affect it, and a start time in the future gives
            // a negative result.
            get { return (DateTime.Now - startTime).TotalMilliseconds; }
        }

        /// <summary>
        /// 重新计时
        /// </summary>
        public void Reset()
        {
            startTime = DateTime.Now;
        }
    }
}
