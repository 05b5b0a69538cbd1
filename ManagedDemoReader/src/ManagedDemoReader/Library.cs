/*
 * Static helpers: two string sanitizers and a scanner for kill sprees. FragScanner walks a decoded
 * Demo's frag events in order and collects one player's kill messages into a run. It hands each
 * finished run to AddFragsToGlobalList, which writes the run to the report only if it is long
 * enough. The two methods share the static DemoReader.Parser.firstDamage: the scanner records the
 * damage counter at the first event after a reset, and the flush method resets it to -1, so damage
 * is measured per run.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.VisualC;

#endregion

namespace ManagedDemoReader
{
    public class Library
    {
        #region public functions

        /// <summary>
        /// Drops characters not allowed in Windows file names plus brackets, parentheses and @, and
        /// turns spaces, asterisks and semicolons into underscores; for example "A B:(x)" becomes
        /// "A_Bx".
        /// </summary>
        public static string MakeValidPath(string name)
        {
            return name.Replace("\\", "").Replace("/", "").Replace(":", "").Replace(" ", "_").Replace("*", "_").Replace("<", "")
           .Replace(">", "").Replace("|", "").Replace("?", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "")
           .Replace("@", "").Replace(";", "_").Replace("\"", "");
        }

        /// <summary>
        /// Trims, then removes each ^ or $ together with the single character after it, so
        /// "^1Red^7" becomes "Red". Null gives an empty string.
        /// </summary>
        public static string CleanString( string token )
        {
            if( token == null )
                return string.Empty;

           return Regex.Replace( token.Trim() , "(\\^\\D)|(\\$\\D)|(\\^\\d)|(\\$\\d)" , string.Empty);
        }

        /// <summary>
        /// fragger is a client number, or -1 for the demo's own ClientNum, and fragCount is the
        /// minimum run length that is reported. timebase is a window in seconds measured from the
        /// first kill of a run, not from the previous kill. Returns the whole report, header first,
        /// as one string.
        /// </summary>
        public static string FragScanner( Demo demo, int fragger, int fragCount, int timebase, [MarshalAs(UnmanagedType.U1)] bool allowTks )
        {

            if (fragger == -1)
                fragger = demo.ClientNum;

            List<string> frags = new List<string>();
            StringBuilder builder = new StringBuilder();
            bool inFrag = false;
            DemoReader.Parser.firstDamage = -1;
            string fragPlayer = demo.Players.ContainsKey(fragger) ? demo.Players[fragger].CleanName : "unknown";
            bool isPov = demo.ClientNum == fragger;
            // Start time of the current run, not the time of the latest kill.
            int lastFragTime = 0;

            // Add header info to log
            builder.Append( "Starting Demo Scan on: " + DateTime.Now + Environment.NewLine );
            builder.Append( "Checking for frags from: " + fragPlayer + Environment.NewLine );
            builder.Append( "Time for the spree: " + timebase + " seconds" + Environment.NewLine );
            builder.Append("Minimum kills to scan for: " + fragCount + Environment.NewLine );
            builder.Append("Visit: #spreescan @ Quakenet | (url) [www.demotools.example]" + Environment.NewLine);
            builder.Append("-----------------------------------------------------------" + Environment.NewLine);

            Event lastEvent = null;

            // Lets scan suckah
            for (int i = 0; i < demo.FragEvents.Count; i++)
            {
                Event frag = demo.FragEvents[i];

                // If not warmup
                if (frag.GameState != 0)
                    continue;

                lastEvent = frag;

                // A run starts at the fragger's first kill while idle. That kill then falls into
                // the inFrag branch below with a time difference of 0, so it becomes the run's
                // first entry.
                if (!inFrag && frag.Attacker == fragger)
                {
                    lastFragTime = frag.ServerTime;
                    inFrag = true;
                }

                // Taken from the first event after each reset, whoever the attacker of that event
                // is.
                if (DemoReader.Parser.firstDamage == -1)
                    DemoReader.Parser.firstDamage = frag.currentDamage;

                // PLAYER FRAGGED ONLY
                if (frag.Attacker == fragger)
                {
                    // Player committed suicide ( or died by water/lava )
                    if( frag.Victim == frag.Attacker )
                    {
                        inFrag = false;
                        // Ends the run, which the flush keeps only if it already has fragCount
                        // kills.
                        AddFragsToGlobalList(frags, builder, fragCount, true, isPov, frag.currentDamage );
                        continue;
                    }

                    // Player killed teammate
                    if (demo.Players[frag.Victim].Team == demo.Players[frag.Attacker].Team && !allowTks)
                    {
                        // The team check above needs both client numbers to be keys in
                        // demo.Players, or the indexer throws KeyNotFoundException. A team kill
                        // ends the run unless allowTks is set.
                        inFrag = false;
                        AddFragsToGlobalList(frags, builder, fragCount, true, isPov, frag.currentDamage);
                        continue;
                    }

                    // If were infrag and time since last frag was within timelimit
                    if  (inFrag)
                    {
                        // Example with timebase 10: the limit is 10000. Kills at 1000 and 5000 are
                        // added (differences 0 and 4000), while a kill at 12000 is 11000 past the
                        // start, so the run is flushed and a new run starts with that kill.
                        int limit = timebase * 1000;
                        
                        // If we are within the timebase
                        if ((frag.ServerTime - lastFragTime <= limit))
                        {
                            frags.Add(frag.PopupString);
                        }
                        // If we are over the timebase and the fraglist count is higher than wanted save frag list
                        else if ((frag.ServerTime - lastFragTime > limit))
                        {
                            // Flushed with killed=false, which the report labels as time over.
                            AddFragsToGlobalList(frags, builder, fragCount, false, isPov, frag.currentDamage);
                            lastFragTime = frag.ServerTime;
                            frags.Add(frag.PopupString);
                        }
                    }
                    continue;
                }
                // Player Was Fragged
                else if (frag.Victim == fragger)
                {
                    // Being killed ends the run. This branch is reached only when the fragger is
                    // the victim, since the fragger's own kills continue above.
                    inFrag = false;
                    AddFragsToGlobalList(frags, builder, fragCount, true, isPov, frag.currentDamage);
                }
            }

            // The open run is flushed with the last scanned event's damage counter, or -1 if no
            // event had GameState 0.
            int dmgCount = -1;

            if (lastEvent != null)
                dmgCount = lastEvent.currentDamage;

            AddFragsToGlobalList(frags, builder, fragCount, false, isPov, dmgCount);


            return builder.ToString();
        }

        /// <summary>
        /// Writes the run to ret only when it holds at least fragCount entries, followed by the
        /// reason and, for the recording player, the damage figure. Every call empties frags and
        /// resets firstDamage, so the next run starts clean.
        /// </summary>
        private static void AddFragsToGlobalList( List<string> frags, StringBuilder ret, int fragCount, [MarshalAs( UnmanagedType.U1 )]bool killed, [MarshalAs( UnmanagedType.U1 )]bool povPlayer, int damage )
        {


            // If global list has too few frags
            if (frags.Count < fragCount)
            {
                frags.Clear();
                DemoReader.Parser.firstDamage = -1;
                return;
            }

            // Global list has enough frags, so we will save it
            for (int i = 0; i < frags.Count; i++)
                ret.Append( frags[ i ] + Environment.NewLine );

            ret.Append(killed ? "Local Player was killed" : "Time was over");

            if (povPlayer)
            {
                // Example: firstDamage 300 and damage 1250 give 950. When the difference is zero
                // or negative, the raw damage value is printed instead.
                int total = damage - DemoReader.Parser.firstDamage;

                int tot = 0;

                if (total <= 0)
                    tot = damage;
                else
                    tot = total;

                ret.Append(" | Damage given: " + tot);
            }

            ret.Append(Environment.NewLine + Environment.NewLine);

            frags.Clear();
            DemoReader.Parser.firstDamage = -1;
        }
        #endregion
    }
}
