/*
 * Represents one demo file on disk together with everything decoded from it. The gameState array
 * of 1024 strings is the central store. Slot 0 holds the backslash-separated server info string
 * that PopulateServerConfig and GetConfigValue parse into key/value pairs, and fixed slots back
 * Mod, LevelStartTime and Motd. Players, chat, frag events and server commands are collections
 * that other code fills and that Library.FragScanner reads. The name, path and newDemoName fields
 * drive RenameDemo, which also updates the cached list-view row and clears the scanned flag so the
 * demo must be decoded again.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using Microsoft.VisualC;

#endregion

namespace ManagedDemoReader
{
    public class Demo : IDisposable
    {
        #region FIELD DATA... 

        // Type String vars
        private string name, path, comment, newDemoName, decodeTime;

        // Listview item for binding
        private ListViewItem lv;

        
        // Type bool vars
        private bool scanned, demoPlaying, show, selected;

        // Type int vars
        private int checksum, rating, serverTime, reliableAcknowledge, reliableSequence, serverMessageSequence, serverCommandSequence,
                    connectPacketCount, clientNum, checksumFeed, latestSnapshotTime, latestSnapshotNum, processedSnapshotNum, lastExecutedServerCommand,
                    veryFirstFrameTime;

        // Key is client num, value is a Player
        private Dictionary<int, Player> playerList;

        // Holds team tags if they are part of the playerInfo
        private ArrayList teamNameList;

        // Holds server config HashTable
        private Hashtable config;

        // Holds Chat Messages
        private List<ChatMessage> chatLog;

        // Holds frag Events
        private List<Event> fragEvents;

        // Holds Server Commands
        private List<string> serverCommands;

        // Holds the gamestate string values
        private string[] gameState;

        #endregion

        #region CONSTRUCTOR... 
        /// <summary>
        /// Sets the defaults: checksum and serverTime stay -1 until assigned, and newDemoName
        /// starts equal to name so RenameDemo returns false until NewDemoName changes. Every
        /// collection starts empty, with gameState sized to 1024 slots.
        /// </summary>
        public Demo(string name, string path)
        {
            this.name = name;
            this.path = path;
            comment = string.Empty;
            scanned = false;

            checksum = -1;
            serverTime = -1;

            show = true;
            rating = 1;
            newDemoName = name;

            playerList = new Dictionary<int, Player>();
            teamNameList = new ArrayList();
            config = new Hashtable();
            chatLog = new List<ChatMessage>();
            fragEvents = new List<Event>();
            gameState = new string[1024];
            serverCommands = new List<string>();
        }
        #endregion

        #region PUBLIC METHODS... 


        /// <summary>
        /// Rebuilds ServerConfig from gameState[0], leaving the table empty when that slot is null.
        /// Hashtable.Add throws ArgumentException if a key appears twice in the string.
        /// </summary>
        public void PopulateServerConfig()
        {
            config.Clear();

            if (gameState[0] != null)
            {
                string[] vars = gameState[0].Split(new char[] { '\\' });

                // Skip first empty field
                for (int idx = 1; idx < vars.Length - 1; idx += 2)
                {
                    // Pairs are read from index 1 because the string starts with a backslash:
                    // \a\1\b\2 splits into an empty field followed by a, 1, b, 2, giving a=1 and
                    // b=2. The Length - 1 bound drops a trailing key that has no value.
                    config.Add( vars[ idx ], vars[ idx + 1 ] );
                }
            }
        }

        /// <summary>
        /// Renames the file from name to newDemoName inside the same directory. Returns false
        /// without touching the disk when the names are equal, when a file with the new name
        /// already exists, or when the old file is missing. Any exception from File.Move is written
        /// to the console and also yields false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RenameDemo()
        {
            string newName = newDemoName;

            string newFullDemoPath = Path.Combine(path, newName);
            string oldFullDemoPath = Path.Combine(path, name);

            if (name.Equals(newName))
                return false;

            if (!File.Exists(newFullDemoPath) && File.Exists(oldFullDemoPath))
            {
                try
                {
                    File.Move(oldFullDemoPath, newFullDemoPath);
                    name = newName;

                    // Reading ListViewItem creates the cached row if none exists yet, so the row
                    // text follows the new name.
                    ListViewItem.Text = newName;
                    // Cleared so the renamed demo reports HasData as false until it is decoded
                    // again.
                    scanned = false;
                }
                catch (Exception exc)
                {
                    Console.WriteLine("ERROR: {0}", exc.Message);
                    return false;
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Case-insensitive substring match against each player's CleanName. An empty playerName
        /// matches as soon as any player exists, and an empty player list returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsPlayer(string playerName)
        {
            foreach (int key in playerList.Keys)
            {
                if (playerList[key].CleanName.ToLower().Contains(playerName.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns slots 905 to 910 of gameState in order, and any slot not yet filled comes back
        /// as null.
        /// </summary>
        public string[] GetMotd()
        {
            return new string[] { gameState[905], 
                                  gameState[906], 
                                  gameState[907], 
                                  gameState[908],
                                  gameState[909],
                                  gameState[910] };

        }

        /// <summary>
        /// Parses gameState[0] again on every call, using the same pair layout as
        /// PopulateServerConfig, so it does not depend on ServerConfig being populated. The
        /// comparison is case-sensitive, the first matching key wins, and "n/a" is returned when
        /// the key or the string is absent.
        /// </summary>
        public string GetConfigValue(string key)
        {
            if (gameState[0] != null)
            {
                string[] vars = gameState[0].Split(new char[] { '\\' });

                // Skip first empty field
                for (int idx = 1; idx < vars.Length - 1; idx += 2)
                {
                    if (key.Equals(vars[idx]))
                        return vars[idx + 1];
                }
            }
            return "n/a";
        }

        #endregion

        #region PUBLIC PROPERTIES... 

        /// <summary>
        /// Raw slot access: idx must be 0 to 1023 or the array indexer throws.
        /// </summary>
        public string GetGamestateValue(int idx)
        {
            return gameState[idx];
        }

        /// <summary>
        /// Overwrites a slot without parsing it again, so ServerConfig keeps old values until
        /// PopulateServerConfig is called after slot 0 changes.
        /// </summary>
        public void SetGamestateValue(int idx, string value)
        {
            gameState[idx] = value;
        }

        public string DemoName
        {
            get { return name; }
            set { name = value; }
        }

        public string DemoPath
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Derived from name, so it includes the leading dot, or it is empty when name has no
        /// extension.
        /// </summary>
        public string DemoExtension
        {
            get { return Path.GetExtension(name); }
        }

        public string DemoFullPath
        {
            get { return Path.Combine(path, name); }
        }

        /// <summary>
        /// Reads and writes the same path field as DemoPath, so RenameDemo always stays in the
        /// current folder.
        /// </summary>
        public string NewDemoPath
        {
            get { return path; }
            set { path = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public string NewDemoName
        {
            get { return newDemoName; }
            set { newDemoName = value; }
        }

        /// <summary>
        /// Equals DemoFullPath until NewDemoName is changed, and again after a successful rename.
        /// </summary>
        public string NewDemoFullPath
        {
            get
            {
                return Path.Combine(path, newDemoName);
            }
        }

        public string Mod
        {
            get { return gameState[10]; }
        }

        /// <summary>
        /// Builds a label that is safe in a file name from the first two team tags: tags A and B
        /// give A_vs_B, one tag gives A_vs_unknown_team, and no tags give an empty string. Any
        /// further tags are ignored.
        /// </summary>
        public string TeamString
        {
            get
            {
                if (teamNameList.Count == 1)
                    return Library.MakeValidPath( teamNameList[ 0 ] +"_vs_unknown_team");

                if (teamNameList.Count >= 2)
                    return Library.MakeValidPath(teamNameList[ 0 ] + "_vs_" +teamNameList[ 1 ]);

                return string.Empty;
            }
        }

        public string MapName
        {
            get { return GetConfigValue("mapname"); }
        }

        /// <summary>
        /// Falls back to the current time when the file is missing, so the value can differ between
        /// calls.
        /// </summary>
        public DateTime DemoDate
        {
            get
            {
                return !File.Exists(Path.Combine(path, name)) ? DateTime.Now : File.GetLastWriteTime(Path.Combine(path, name));
            }
        }

        /// <summary>
        /// Backed by the scanned flag, which is false after construction and after a successful
        /// RenameDemo.
        /// </summary>
        public bool HasData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return scanned; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { scanned = value; }
        }

        public bool DemoPlaying
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return demoPlaying; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { demoPlaying = value; }
        }

        public bool Show
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return show; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { show = value; }
        }


        public Hashtable ServerConfig
        {
            get { return config; }
            set { config = value; }
        }

        public Dictionary<int, Player> Players
        {
            get { return playerList; }
            set { playerList = value; }
        }

        public string[] GameState
        {
            get { return gameState; }
            set { gameState = value; }
        }

        public string[] Motd
        {
            get { return GetMotd(); }
        }

        public ArrayList TeamTags
        {
            get { return teamNameList; }
            set { teamNameList = value; }
        }

        public List<Event> FragEvents
        {
            get { return fragEvents; }
            set { fragEvents = value; }
        }

        public List<string> ServerCommands
        {
            get { return serverCommands; }
            set { serverCommands = value; }
        }


        public List<ChatMessage> Chat
        {
            get { return chatLog; }
            set { chatLog = value; }
        }

        public int Checksum
        {
            get { return checksum; }
            set { checksum = value; }
        }

        public int FirstFrameTime
        {
            get { return veryFirstFrameTime; }
            set { veryFirstFrameTime = value; }
        }


        public int Rating
        {
            get { return rating; }
            set { rating = value; }
        }

        public int ServerTime
        {
            get { return serverTime; }
            set { serverTime = value; }
        }

        public int ReliableAcknowledge
        {
            get { return reliableAcknowledge; }
            set { reliableAcknowledge = value; }
        }

        public int ReliableSequence
        {
            get { return reliableSequence; }
            set { reliableSequence = value; }
        }

        public int ServerMessageSequence
        {
            get { return serverMessageSequence; }
            set { serverMessageSequence = value; }
        }

        public int ServerCommandSequence
        {
            get { return serverCommandSequence; }
            set { serverCommandSequence = value; }
        }

        public int ConnectPacketCount
        {
            get { return connectPacketCount; }
            set { connectPacketCount = value; }
        }

        public int ClientNum
        {
            get { return clientNum; }
            set { clientNum = value; }
        }

        public int ChecksumFeed
        {
            get { return checksumFeed; }
            set { checksumFeed = value; }
        }

        public int LatestSnapshotTime
        {
            get { return latestSnapshotTime; }
            set { latestSnapshotTime = value; }
        }

        public int LatestSnapshotNum
        {
            get { return latestSnapshotNum; }
            set { latestSnapshotNum = value; }
        }

        public int ProcessedSnapshotNum
        {
            get { return processedSnapshotNum; }
            set { processedSnapshotNum = value; }
        }

        public int LastExecutedServerCommand
        {
            get { return lastExecutedServerCommand; }
            set { lastExecutedServerCommand = value; }
        }

        /// <summary>
        /// Stored as text in gameState[11]. An unset slot reads as 0, and non-numeric text makes
        /// int.Parse throw.
        /// </summary>
        public int LevelStartTime
        {
            get { return gameState[11] != null ? int.Parse(gameState[11]) : 0; }
            set { gameState[11] = value.ToString(); }
        }

        /// <summary>
        /// Builds a new row on each call from the current selected flag, name and comment, with the
        /// comment as the only sub-item.
        /// </summary>
        public ListViewItem ToListViewItem
        {
            get
            {
                ListViewItem item = new ListViewItem();

                item.Checked = selected;
                item.ImageIndex = 0;
                item.Text = name;

                item.SubItems.Add(comment);

                return item;
            }
        }

        /// <summary>
        /// Caches the first row built. Later changes to Comment or Selected do not reach the cached
        /// row, and only RenameDemo updates its text.
        /// </summary>
        public ListViewItem ListViewItem
        {
            get
            {
                if (lv == null)
                    lv = ToListViewItem;

                return lv;
            }
        }

        public bool Selected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return selected; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { selected = value; }
        }

        public string DecodeTime
        {
            get { return decodeTime; }
            set { decodeTime = value; }
        }

        #endregion PUBLIC PROPERTIES... 

        

        #region EVENT HANDLING...

        /// <summary>
        /// Disposes only those collections whose runtime type implements IDisposable, then drops
        /// gameState. After that, every member that indexes gameState throws
        /// NullReferenceException.
        /// </summary>
        protected virtual void Dispose( [ MarshalAs( UnmanagedType.U1 ) ] bool disposing )
        {

            if (disposing)
            {

                // Dispose of dictionary
                if (playerList is IDisposable)
                    ((IDisposable)playerList).Dispose();

                if (chatLog is IDisposable)
                    ((IDisposable)chatLog).Dispose();


                if (fragEvents is IDisposable)
                    ((IDisposable)fragEvents).Dispose();

                if (teamNameList is IDisposable)
                    ((IDisposable)teamNameList).Dispose();

                // Dispose serverconfig hash
                if (config is IDisposable)
                    ((IDisposable)config).Dispose();

                // Dispose of array
                gameState = null;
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
