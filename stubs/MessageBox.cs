// Stand-in for System.Windows.Forms.MessageBox (no Windows Forms on Linux): shows the text in SDL's
// simple message box (SDL2 ships with MonoGame) and, where that fails, writes it to stderr.
using System;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
	public static class MessageBox
	{
		[DllImport("libSDL2-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
		static extern int SDL_ShowSimpleMessageBox(uint flags, byte[] title, byte[] message, IntPtr window);

		public static void Show(string text)
		{
			try
			{
				var utf8 = System.Text.Encoding.UTF8;
				if (SDL_ShowSimpleMessageBox(0, utf8.GetBytes("\0"), utf8.GetBytes(text + "\0"), IntPtr.Zero) == 0)
				{
					return;
				}
			}
			catch (Exception)
			{
			}
			Console.Error.WriteLine(text);
		}
	}
}
