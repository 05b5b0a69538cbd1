/*
 * Plain record of one kill as read by Library.FragScanner. It holds attacker and victim client
 * numbers, weapon, server time, a game-state code, names, a ready-made popup line and a running
 * damage counter. FragScanner only considers events whose GameState is 0, and it appends
 * PopupString to its report. No values are checked here, and every field starts at zero or null
 * until its setter is called.
 */
#region Using directives

using System;

using System.Runtime.InteropServices;

using Microsoft.VisualC;

#endregion

namespace ManagedDemoReader
{
    public class Event : IDisposable
    {
        #region FIELD DATA... 
        private int attacker;
        private int target;
        private int gamestate;
        private int weapon;
        private int time;
        private int levelStartTime;

        private int fraglimit;
        private int timelimit;

        private string attackerName;
        private string targetName;
        private string popup;
        private string timestr;

        /// <summary>
        /// Read by FragScanner as a cumulative counter: the damage figure in the report is this
        /// value at the end of a run minus its value when the run started.
        /// </summary>
        public int currentDamage;
        #endregion

        #region CONSTRUCTOR... 

        public Event()
        {

        }

        #endregion

        #region PUBLIC PROPERTIES... 

        public int Attacker
        {
            get { return attacker; }
            set { attacker = value; }
        }

        /// <summary>
        /// Backed by the target field.
        /// </summary>
        public int Victim
        {
            get { return target; }
            set { target = value; }
        }

        public int Weapon
        {
            get { return weapon; }
            set { weapon = value; }
        }

        public int ServerTime
        {
            get { return time; }
            set { time = value; }
        }

        public int LevelStartTime
        {
            get { return levelStartTime; }
            set { levelStartTime = value; }
        }

        public int FragLimit
        {
            get { return fraglimit; }
            set { fraglimit = value; }
        }

        public int TimeLimit
        {
            get { return timelimit; }
            set { timelimit = value; }
        }

        public int GameState
        {
            get { return gamestate; }
            set { gamestate = value; }
        }

        public string AttackerName
        {
            get { return attackerName; }
            set { attackerName = value; }
        }

        public string VictimName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        public string PopupString
        {
            get { return popup; }
            set { popup = value; }
        }

        public string TimeString
        {
            get { return timestr; }
            set { timestr = value; }
        }


        #endregion PUBLIC PROPERTIES... 


        #region EVENT HANDLING...
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
