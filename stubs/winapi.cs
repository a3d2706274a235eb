/*
 * Stand-in for the Windows user32 call GetAsyncKeyState, which this host does not have. It answers
 * from the X server's keyboard state through libX11: virtual key 17 (VK_CONTROL) is either Control
 * key, and a letter's virtual key code is looked up as that letter's keysym. The result is non-zero
 * while the key is down. The client project compiles this file in.
 */
using System;
using System.Runtime.InteropServices;

namespace dict
{
	static class winapi
	{
		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern int XQueryKeymap(IntPtr display, byte[] keys);
		[DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

		static IntPtr display;

		public static short GetAsyncKeyState(int vKey)
		{
			if (display == IntPtr.Zero) display = XOpenDisplay(IntPtr.Zero);
			if (display == IntPtr.Zero) return 0;
			byte[] keys = new byte[32];
			XQueryKeymap(display, keys);
			int[] syms = vKey == 17 ? new[] { 0xffe3, 0xffe4 } : new[] { (int)char.ToLowerInvariant((char)vKey) };
			foreach (int sym in syms)
			{
				int code = XKeysymToKeycode(display, (IntPtr)sym);
				if (code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0) return unchecked((short)0x8000);
			}
			return 0;
		}
	}
}
