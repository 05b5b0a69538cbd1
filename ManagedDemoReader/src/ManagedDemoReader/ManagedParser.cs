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

        public static int CalcCheckSum(string fileName)
        {
            int num = 0;

            StreamReader reader = File.OpenText( fileName );

            int num2 = reader.Read();

            while (num2 != -1)
            {
                if ((num & 1) > 0)
                {
                    num = (num >> 1) + 0x8000;
                }
                else
                {
                    num = num >> 1;
                }
                num = (num2 + num) & 0xffff;
                num2 = reader.Read();
            }

            reader.Close();

            if (reader != null)
                ((IDisposable)reader).Dispose();

            return num;
        }

        #endregion
        #region EVENT HANDLING...
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Dispose unmanaged resources
                Module1.delete((void*)Module1.nativeParser);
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
