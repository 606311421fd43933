/*
 * Writes numbered lines to log.txt, prefixing each with a counter that starts at 0, so the first
 * entry reads "0:" followed by the text. If the file cannot be opened the writer stays null and
 * every method does nothing.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Masa.Util;
using Masa.Util.Input;

using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;


namespace ObdaDor.Onryo {
    public class Logger : IDisposable{
        StreamWriter writer;
        int line;
        object locker;

        public Logger() {
            try {
                writer = new StreamWriter("log.txt");
            } catch (Exception) {
                writer = null;
            }

            locker = new object();
        }
        ~Logger() {
            if (writer != null) {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
        }
        /// <summary>
        /// Both Dispose and the finalizer null the writer after closing it, so whichever runs
        /// second skips it.
        /// </summary>
        public void Dispose() {
            if (writer != null) {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
            GC.SuppressFinalize(this);
        }

        public void Flush() {
            if (writer != null) writer.Flush();
        }

        public void Write(string txt) {
            if (writer != null) {
                writer.WriteLine(line.ToString() + ":" + txt);
                line++;
            }
        }
    }
}
