/*
 * Carries one painted frame as event data: the pixel buffer pointer, its size, the changed region
 * and a popup flag. Handled is the only property handlers can set.
 */
using System;
using CefSharp.Structs;
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
	public class PaintEventArgs : EventArgs
	{
		public bool IsPopup { get; private set; }
		public Rect DirtyRect { get; private set; }
		public IntPtr Buffer { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool Handled { get; set; }

		public PaintEventArgs(bool isPopup, Rect dirtyRect, IntPtr buffer, int width, int height)
		{
			IsPopup = isPopup;
			DirtyRect = dirtyRect;
			Buffer = buffer;
			Width = width;
			Height = height;
		}
	}
}
