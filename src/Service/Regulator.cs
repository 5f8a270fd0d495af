/*
 * Wraps a System.Timers.Timer so that each elapsed interval raises eTick with the Ticker as
 * sender, carrying an Identifier and a Master for handlers to read. The timer repeats, so ticks
 * keep coming until Stop. They arrive on thread-pool threads, not on the thread that called Start.
 */
using System.Timers;
using Evmeria.Orpheus.Service.Control;

namespace Evmeria.Orpheus.Service.Regulator
{
    public delegate void RegulatorHandler(object sender);

    public delegate Controller AsynchDel(Controller c);

    /// <summary>
    /// Raises eTick, with itself as sender, each time the interval (in ms) passes until stopped.
    /// </summary>
    public class Ticker
    {
        private readonly Timer timer;

        public int Identifier { get; private set; }
        public string Master { get; private set; }

        public event RegulatorHandler eTick;

        public Ticker(int identifier, double interval, string master)
        {
            Identifier = identifier;
            Master = master;
            timer = new Timer(interval);
            timer.Elapsed += timer_Elapsed;
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Copying the event to a local first keeps a handler removed between the null check
            // and the call from causing a null invocation.
            RegulatorHandler handler = eTick;
            if (handler != null) handler(this);
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }
    }
}
