/*
 * Opens or closes the Win32 input method editor for the window that hosts a WPF element.
 * SetOpenStatus runs the work on the element's dispatcher, where ApplyOpenStatus finds the owning
 * window's handle, takes its input context, sets the open status and releases the context. It
 * returns silently if the element has no window or the window has no handle yet. On the first
 * close of an editor that is open, it sends a resource-string key sequence before closing. The
 * firstClose flag, shared by the controller and the nested setter, limits that to once per
 * controller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
namespace Ime
{
	internal class ImeController
	{
		private DependencyObject owner;
		private bool firstClose;

		private sealed class OpenStatusSetter
		{
			public ImeController controller;
			public bool mode;

			internal void ApplyOpenStatus()
			{
				Window window = Window.GetWindow(controller.owner);
				if (window == null) return;
				IntPtr hWnd = IntPtr.Zero;
				hWnd = new WindowInteropHelper(window).Handle;
				if (hWnd == IntPtr.Zero) return;
				IntPtr hIMC = IntPtr.Zero;
				try
				{
					hIMC = ImeController.ImmGetContext(hWnd);
					if (mode)
					{
						ImeController.ImmSetOpenStatus(hIMC, true);
						return;
					}
					if (!mode)
					{
						if (ImeController.ImmGetOpenStatus(hIMC) && controller.firstClose)
						{
							controller.firstClose = false;
							System.Windows.Forms.SendKeys.SendWait(ResourceStrings.ResourceStrings.GetString(5140));
						}
						ImeController.ImmSetOpenStatus(hIMC, false);
					}
				}
				finally
				{
					// The context is released only if one was obtained, and this also runs on the
					// early return after opening.
					if (hIMC != IntPtr.Zero)
					{
						ImeController.ImmReleaseContext(hWnd, hIMC);
					}
				}
			}
		}

		internal ImeController(DependencyObject owner)
		{
			firstClose = true;
			this.owner = owner;
		}

		public void SetOpenStatus(bool open)
		{
			OpenStatusSetter setter = new OpenStatusSetter();
			setter.controller = this;
			setter.mode = open;
			owner.Dispatcher.Invoke(new Action(setter.ApplyOpenStatus));
		}

		[DllImport("Imm32.dll")]
		private static extern IntPtr ImmGetContext(IntPtr hWnd);
		[DllImport("Imm32.dll")]
		private static extern bool ImmGetOpenStatus(IntPtr hIMC);
		[DllImport("Imm32.dll")]
		private static extern bool ImmSetOpenStatus(IntPtr hIMC, bool fOpen);
		[DllImport("Imm32.dll")]
		private static extern int ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);
	}
}
