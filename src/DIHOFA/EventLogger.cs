/*
 * Registers an event-log source and log named after the running assembly once, in the static
 * constructor, then writes entries to it through LogEvent. Errors in both setup and writing are
 * caught and ignored, so callers never see logging failures.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace DIHOFA
{
    public class EventLogger
    {
        static private string mAppName;

        static EventLogger()
        {
            try
            {
                mAppName = Assembly.GetExecutingAssembly().GetName().Name;
                if (!EventLog.Exists(mAppName) || !EventLog.SourceExists(mAppName))
                {
                    // A source registered under another log is removed first, since
                    // CreateEventSource fails on an existing source.
                    if (!EventLog.Exists(mAppName) && EventLog.SourceExists(mAppName))
                    {
                        EventLog.DeleteEventSource(mAppName);
                    }
                    EventLog.CreateEventSource(mAppName, mAppName);
                }
            }
            catch (Exception)
            {
            }
        }//EventLogger

        static public void LogEvent(EventLogEntryType type, string message)
        {
            try
            {
                EventLog.WriteEntry(mAppName, message, type);
            }
            catch (Exception)
            {
            }
        }//LogEvent
    }
}
