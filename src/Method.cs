/*
 * Records one running measured call: its name, native thread id and wall-clock start, and
 * optionally the ProcessThread and its processor time at start, which MethodMeasurer later
 * subtracts from that thread's total.
 */
using System;
using System.Diagnostics;

namespace PrilaNo.Diagnostics
{
    public class Method
    {
        public string name;
        public TimeSpan processorTimeStart;
        public ProcessThread thread;
        public int threadID;
        public DateTime timeStart;

        public Method(string name, int threadID)
        {
            timeStart = DateTime.Now;
            this.name = name;
            this.threadID = threadID;
        }

        public Method(string name, TimeSpan ts, ProcessThread pt, int threadID) : this( name, threadID )
        {
            processorTimeStart = ts;
            thread = pt;
        }
    }
}
