/*
 * Times and prints named startup steps when the GarneVioTrace environment variable is set to any
 * non-empty value. Each Trace line shows the time since the previous Trace (or StartCounting) and
 * the time since construction. StartCounting should come first, or the first interval counts from
 * zero.
 */
namespace GarneVio.Console
{
    using System;

    class ConsoleTracing
    {
        public const string GarneVioTraceVariable = "GarneVioTrace";
        bool isTraceOn;
        private int currTicks;
        private int appStart;
        private int previousOperationEndTicks;

        public ConsoleTracing()
        {
            isTraceOn = !String.IsNullOrEmpty(Environment.GetEnvironmentVariable(GarneVioTraceVariable));
            appStart = Environment.TickCount;
        }

        public void Trace(string text)
        {
            if (isTraceOn)
            {
                currTicks = Environment.TickCount;
                // Example: appStart 900, previous 1000, now 1250 prints the text followed by
                // "250/350ms".
                Console.WriteLine(text + (currTicks - previousOperationEndTicks) + "/" + (currTicks - appStart) + "ms");

                previousOperationEndTicks = currTicks;
            }
        }

        public void StartCounting()
        {
            previousOperationEndTicks = Environment.TickCount;
        }

        public void Write()
        {
            if (isTraceOn)
            {
                Console.WriteLine("app started");
            }
        }
    }
}
