/*
 * Delays a callback so that repeated triggers collapse into one run: each Call pushes the run time
 * back by RunDelay, while an optional MaxRunDelay caps how long the first Call of a batch can
 * wait. Update fires the callback once either deadline has passed and resets both; schedulers made
 * with useGlobalList join a shared static list on Call and leave it when cleared, so UpdateGlobals
 * can poll them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Tools
{
    public class EventScheduler
    {
        EventVoid Event;
        TimeSpan delay;
        TimeSpan delayMax;
        bool global;
        DateTime run = DateTime.MaxValue;
        DateTime runMax = DateTime.MaxValue;
        public EventScheduler(EventVoid Event, TimeSpan RunDelay, TimeSpan MaxRunDelay, bool useGlobalList=false)
        {
            global = useGlobalList;
            this.delay = RunDelay;
            this.delayMax = MaxRunDelay;
            if (this.delay <= TimeSpan.Zero)
            {
                throw new Exception("RunDelay must be positive!");
            }
            this.Event = Event;
        }

        public void Call()
        {
            if (global && !globals.Contains(this))
                globals.Add(this);

            run = DateTime.Now + delay;
            // runMax is set only while unset, so with a 1 s delay and a 5 s maximum, calls every
            // half second fire 5 s after the first; a MaxRunDelay of zero or less disables the
            // cap.
            if (runMax == DateTime.MaxValue && delayMax > TimeSpan.Zero)
                runMax = DateTime.Now + delayMax;
        }

        public void Force()
        {
            Event();
            Clear();
        }

        public void Clear()
        {
            run = DateTime.MaxValue;
            runMax = DateTime.MaxValue;
            if (global)
                globals.Remove(this);
        }


        public bool Update()
        {
            if (run < DateTime.Now || runMax < DateTime.Now)
            {
                Force();
                return true;
            }
            return false;
        }

        static List<EventScheduler> globals = new List<EventScheduler>();

        public static void UpdateGlobals(bool maxOnePerFrame)
        {
            // Iterates backwards because a scheduler that fires removes itself from globals.
            for (int i = globals.Count - 1; i >= 0; i--)
                if (globals[i].Update())
                    if (maxOnePerFrame)
                        return;

        }

        public static void ForceAllGlobals()
        {
            // The index check covers callbacks that clear other global schedulers and shrink the
            // list.
            for (int i = globals.Count - 1; i >= 0; i--)
                if (i < globals.Count)
                    globals[i].Force();
            globals.Clear();
        }



    }
}
