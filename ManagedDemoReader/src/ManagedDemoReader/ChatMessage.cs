/*
 * Holds one chat line from a demo. The constructor stores the raw text and an integer type, which
 * the Message and Type properties expose. The public fields for parsed text, sender, time string
 * and player number are left for other code to fill in. Disposal releases nothing and only
 * suppresses finalization.
 */
#region Using directives

using System;

using System.Runtime.InteropServices;

using Microsoft.VisualC;

#endregion

namespace ManagedDemoReader
{
    public class ChatMessage : IDisposable
    {
        #region FIELD DATA... 
        private string msg;
        private int type;

        public string message;
        public string messageType;
        public string player;
        public string timeString;
        public string rawMsg;

        public int serverTime;
        public int playerID;
        #endregion

        #region CONSTRUCTOR... 

        public ChatMessage( string msg, int type )
        {
            this.msg = msg;
            this.type = type;
        }

        #endregion

        #region PUBLIC PROPERTIES... 


        public string Message
        {
            get { return msg; }
            set { msg = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }


        #endregion PUBLIC PROPERTIES... 


        #region EVENT HANDLING...
        /// <summary>
        /// Empty, so a call to Dispose() does nothing beyond GC.SuppressFinalize.
        /// </summary>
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
