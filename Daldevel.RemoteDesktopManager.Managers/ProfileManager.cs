/*
 * Gates diagnostic logging and millisecond timing behind the debug and profiler levels in
 * OptionManager.Options and behind a viewer that callers assign. Logging reaches the viewer only
 * while it is visible. Timing works only at the Internal debug level, and its results are shown
 * through Kernel.UIService. Timings live in two shared static tables: StartProfile or
 * StartProfileLine stores Environment.TickCount under a name, and the matching stop call turns
 * that into elapsed milliseconds in profiles, which ShowProfiles then lists.
 */
using System;
using System.Collections;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ProfileManager
    {

        public const string CLEAR = "~~CLEAR~~";

        /// <summary>
        /// True only when a viewer has been assigned and the Remote profiler level is on; without a
        /// viewer the option alone is not enough.
        /// </summary>
        public static bool IsRemoteEnabled
        {
            get
            {
                if (Viewer == null) return false;

                return OptionManager.Options.IsProfilerLevel(ProfilerLevel.Remote);
            }
        }

        public static Core.IProfilingViewer Viewer { get; set; }

        /// <summary>
        /// The Internal debug level turns profiling on even when no viewer is assigned; otherwise
        /// it follows the viewer's visibility.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {

                if (OptionManager.Options.IsDebugLevel(DebugLevel.Internal))
                {
                    return true;
                }

                if (Viewer == null) return false;

                return Viewer.Visible;
            }
        }

        /// <summary>
        /// Holds the start tick of each running line timing, keyed by name; the elapsed result is
        /// written to profiles under the same name, not here.
        /// </summary>
        private static readonly Hashtable lineProfiles = new Hashtable();

        /// <summary>
        /// Keyed by name, each value is a boxed int that holds a start tick after StartProfile and
        /// elapsed milliseconds after StopProfile or StopProfileLine.
        /// </summary>
        private static readonly Hashtable profiles = new Hashtable();

        /// <summary>
        /// Determines whether [is profiler level] [the specified option].
        /// </summary>
        /// <param name="level">The option.</param>
        public static bool IsProfilerLevel(ProfilerLevel level)
        {
            return OptionManager.Options.IsProfilerLevel(level);
        }

        /// <summary>
        /// Logs the debug.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="level">The level.</param>
        public static void LogDebug(string text, DebugLevel level)
        {
            // Filters on the debug level, then calls the other overload with its defaults, so the
            // text is also treated as ProfilerLevel.Debug.
            if (!OptionManager.Options.IsDebugLevel(level)) return;

            LogDebug(text);
        }


        /// <summary>
        /// Logs the debug.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="level">The level.</param>
        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Debug, bool indentMessage = false, bool force = false)
        {

            // Nothing is logged without a visible viewer, even with force set; force only skips
            // the disabled-stopwatch check below.
            if (Viewer == null || !Viewer.Visible) return;
            if (!force && DebugStopwatchManager.IsDisabled) return;

            if (IsProfilerLevel(level))
            {
                if (indentMessage)
                {
                    // Clearing the flag after indenting keeps the block below from indenting the
                    // same text a second time when the message goes to both outputs.
                    text = DebugStopwatchManager.IndentMessage(text);
                    indentMessage = false;
                }

                Viewer.LogProfiler(text);
            }

            // Debug-level messages also go to the debug output at the Internal debug level,
            // whether or not the profiler level check above passed.
            if (level == ProfilerLevel.Debug && OptionManager.Options.IsDebugLevel(DebugLevel.Internal))
            {
                if (indentMessage)
                {
                    text = DebugStopwatchManager.IndentMessage(text);
                }

                Viewer.LogDebug(text);
            }
        }


        /// <summary>
        /// Shows the time of the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        public static void ShowProfileTime(string name)
        {

            // Reports the milliseconds since StartProfile, so the entry must still hold a start
            // tick; call it before StopProfile for that name.
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            // A name that was never started gives null, and unboxing null to int throws
            // NullReferenceException.
            int value = (int)profiles[name];

            Kernel.UIService.ShowMessage(name + ": " + (Environment.TickCount - value).ToString() + " ms");
        }

        /// <summary>
        /// Shows all profiles.
        /// </summary>
        public static void ShowProfiles()
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            System.Text.StringBuilder output = new System.Text.StringBuilder();

            foreach (DictionaryEntry item in profiles)
            {
                string key = item.Key.ToString();

                // Values are printed as milliseconds, which holds for stopped entries; an entry
                // still running holds its raw start tick.
                int value = (int)profiles[key];

                output.AppendLine(key + ": " + value.ToString() + " ms");
            }

            Kernel.UIService.ShowMessage(output.ToString());

        }

        /// <summary>
        /// Starts the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        public static void StartProfile(string name)
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            // Restarting a name overwrites whatever it held, including a finished result.
            if (profiles.Contains(name))
            {
                profiles[name] = Environment.TickCount;
            }
            else
            {
                profiles.Add(name, Environment.TickCount);
            }
        }

        /// <summary>
        /// Starts the profile line.  It will record the time for a specific line but not the whole method.
        /// </summary>
        /// <param name="name">The name.</param>
        public static void StartProfileLine(string name)
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            if (lineProfiles.Contains(name))
            {
                lineProfiles[name] = Environment.TickCount;
            }
            else
            {
                lineProfiles.Add(name, Environment.TickCount);
            }
        }


        /// <summary>
        /// Stops the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="debugOnly">if set to <c>true</c> [debug only].</param>
        public static void StopProfile(string name, bool debugOnly)
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            // StopProfile must follow StartProfile for the same name, or the unboxing throws.
            // Example: a start at tick 10000 and a stop at 10250 store 250.
            var startTime = (int)profiles[name];

            // Int subtraction is unchecked by default, so the elapsed value stays right across a
            // TickCount wrap for intervals under about 24.9 days.
            profiles[name] = Environment.TickCount - startTime;
        }

        /// <summary>
        /// Stops the profile line.
        /// </summary>
        /// <param name="name">The name.</param>
        public static void StopProfileLine(string name)
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Internal)) return;

            // Needs a prior StartProfileLine for this name, or the unboxing throws.
            var time = (int)lineProfiles[name];

            var totalTime = 0;

            // We accumulate time
            if (profiles.ContainsKey(name))
            {
                totalTime = (int)profiles[name];
            }

            // Adds this run to any total already stored, so runs of 30 ms and 45 ms under one name
            // leave 75.
            profiles[name] = totalTime + (Environment.TickCount - time);
        }

    }
}
