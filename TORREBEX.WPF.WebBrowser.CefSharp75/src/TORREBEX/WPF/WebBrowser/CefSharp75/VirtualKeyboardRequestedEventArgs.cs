/*
 * Event data for a virtual keyboard request: the CefSharp browser it concerns and the requested
 * text input mode.
 */
using System;
using CefSharp;
using CefSharp.Enums;
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
	public class VirtualKeyboardRequestedEventArgs : EventArgs
	{
		public TextInputMode TextInputMode { get; private set; }
		public IBrowser Browser { get; private set; }

		public VirtualKeyboardRequestedEventArgs(IBrowser browser, TextInputMode inputMode)
		{
			Browser = browser;
			TextInputMode = inputMode;
		}
	}
}
