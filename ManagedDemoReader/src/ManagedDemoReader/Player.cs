/*
 * Wraps one player's info string as a key/value table. UpdatePlayer parses backslash-separated
 * pairs into the table, adding or replacing keys. The properties read fixed keys: n backs Name and
 * CleanName, t backs Team and IsGamePlayer, c backs Class, and tv and sc back IsTVServer and
 * IsShoutCaster, each with a fallback when the key is absent. Kills, Deaths and Damage are stored
 * as strings in the same table, so info updates and these counters share one key space.
 */
#region Using directives

using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using Microsoft.VisualC;

#endregion

namespace ManagedDemoReader
{
    public class Player : IDisposable
    {
        #region FIELD DATA... 

        private Hashtable _playerInfo;
        #endregion

        #region CONSTRUCTOR... 
        /// <summary>
        /// An empty info string leaves the table empty, and a null one throws at Equals.
        /// </summary>
        public Player(string info)
        {
            _playerInfo = new Hashtable();

            if( !info.Equals( string.Empty ) ) 
                UpdatePlayer( info);
        }

        #endregion

        #region PUBLIC PROPERTIES... 

        /// <summary>
        /// Strips names the same way as Library.CleanString, trimming and then removing each ^ or $
        /// with the character after it. Returns "unknown" when there is no n key.
        /// </summary>
        public string CleanName
        {
            get
            {
                if (!_playerInfo.ContainsKey("n"))
                    return "unknown";

                return Regex.Replace( _playerInfo["n"].ToString().Trim(), "(\\^\\D)|(\\$\\D)|(\\^\\d)|(\\$\\d)" , string.Empty);
            }
        } 

        public string Name
        {
            get { return !_playerInfo.ContainsKey("n")? "unknown" : _playerInfo["n"].ToString(); }
        }

        /// <summary>
        /// True when t parses to less than 3, so negative values also count. A missing t gives
        /// false, and non-numeric t makes int.Parse throw.
        /// </summary>
        public bool IsGamePlayer
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return !_playerInfo.ContainsKey("t") ? false : int.Parse(_playerInfo["t"].ToString()) < 3; }
        }

        public bool IsTVServer
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return !_playerInfo.ContainsKey("tv") ? false : int.Parse(_playerInfo["tv"].ToString()) == 1; }
        }

        public bool IsShoutCaster
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return !_playerInfo.ContainsKey("sc") ? false : int.Parse(_playerInfo["sc"].ToString()) == 1; }
        }

        /// <summary>
        /// Returns -1 when t is absent. FragScanner compares these values to detect team kills.
        /// </summary>
        public int Team
        {
            get { return !_playerInfo.ContainsKey("t") ? -1 : int.Parse( _playerInfo["t"].ToString() ); }
        }

        public int Class
        {
            get { return !_playerInfo.ContainsKey("c") ? -1 : int.Parse(_playerInfo["c"].ToString()); }
        }

        /// <summary>
        /// Stored as text under deaths. The setter adds the key the first time and replaces it
        /// afterwards.
        /// </summary>
        public int Deaths
        {  
            get { return !_playerInfo.ContainsKey("deaths") ? 0 : int.Parse( _playerInfo["deaths"].ToString() ); }
            set
            {
                if (!_playerInfo.ContainsKey("deaths"))
                    _playerInfo.Add("deaths", value.ToString());
                else
                    _playerInfo["deaths"] = value.ToString();
            }
        }

        public int Kills
        {
            get { return !_playerInfo.ContainsKey("kills") ? 0 : int.Parse( _playerInfo["kills"].ToString() ); }
            set
            {
                if (!_playerInfo.ContainsKey("kills"))
                    _playerInfo.Add("kills", value.ToString());
                else
                    _playerInfo["kills"] = value.ToString();
            }
        }

        public int Damage
        {
            get { return !_playerInfo.ContainsKey("Damage") ? 0 : int.Parse(_playerInfo["Damage"].ToString()); }
            // Hashtable's indexer adds or replaces, so no ContainsKey check is needed. The key is
            // Damage with a capital D, distinct from the lower-case keys.
            set { _playerInfo["Damage"] = value.ToString(); }
        }       


        #endregion PUBLIC PROPERTIES... 

        #region PUBLIC METHODS...
        /// <summary>
        /// Raw lookup that returns the stored string as an object, or null for an unknown key.
        /// </summary>
        public object PlayerInfo( string key )
        {
            return !_playerInfo.ContainsKey( key ) ? null : _playerInfo[ key ];
        }

        /// <summary>
        /// Example: for \n\Bob\t\1, one leading backslash is removed, then values alternate key and
        /// value, giving n=Bob and t=1. A final key without a value is ignored, and a key that
        /// repeats keeps its last value.
        /// </summary>
        public void UpdatePlayer( string info )
        {
            string[] values = (info.StartsWith("\\") ? info.Substring(1) : info).Split(new char[] { '\\' });

            for (int idx = 0; idx + 1 < values.Length; idx += 2 )
            {
                string key = values[idx];
                string val = values[idx + 1];

                if (_playerInfo.ContainsKey(key))
                    _playerInfo[ key ] = val;
                else
                    _playerInfo.Add( key, val );
            }
        }
        #endregion
        
        #region EVENT HANDLING...
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {

            if (disposing)
                {

                    // Dispose managed resources
                    if (_playerInfo is IDisposable)
                        ((IDisposable)_playerInfo).Dispose();

                }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
