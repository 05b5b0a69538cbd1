/*
 * Entry point for decoding demos and computing file checksums. DecodeDemo keeps the demo in output
 * and runs a DemoDecoder over it, and CalcCheckSum is a standalone static helper. Dispose passes
 * NativeModule.nativeParser to NativeModule.delete.
 */
#region Using directives

using System;

using System.Runtime.InteropServices;

using Microsoft.VisualC;

using System.IO;



#endregion

namespace ManagedDemoReader
{
    public class ManagedParser : IDisposable
    {
        #region FIELD DATA... 

        public unsafe DemoReader.Parser* parser;

        public Demo output;

        #endregion 
        



        #region PUBLIC METHODS... 

        public void DecodeDemo(Demo demo)
        {
            output = demo;
            new DemoDecoder(demo).Decode();
        }

        /// <summary>
        /// A BSD-style 16-bit sum over the file's decoded text characters: rotate right by one bit,
        /// add the character, then mask to 16 bits. For the text AB this gives 65, then (32 +
        /// 32768) + 66 = 32866. The file is read as text, so the result depends on the encoding
        /// that StreamReader detects.
        /// </summary>
        public static int CalcCheckSum(string fileName)
        {
            int checksum = 0;

            StreamReader reader = File.OpenText( fileName );

            int character = reader.Read();

            while (character != -1)
            {
                if ((checksum & 1) > 0)
                {
                    checksum = (checksum >> 1) + 0x8000;
                }
                else
                {
                    checksum = checksum >> 1;
                }
                checksum = (character + checksum) & 0xffff;
                character = reader.Read();
            }

            reader.Close();

            if (reader != null)
                reader.Dispose();

            return checksum;
        }

        #endregion
        #region EVENT HANDLING...
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Dispose unmanaged resources
                NativeModule.delete(NativeModule.nativeParser);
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
