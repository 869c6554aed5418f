/*
 * A templated find bar that drives text search in a ChromiumWebBrowser. OnApplyTemplate looks up a
 * text box and three buttons by resource-string names and attaches handlers. Typing, Enter and the
 * down button search forward, and the up button searches backward. Clearing the text or closing
 * the bar stops finding with the selection cleared. Every search passes identifier 0 with
 * matchCase and findNext false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp.Wpf;
using CefSharp;
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
	public class SearchControl : Control
	{
		private TextBox txtSearch;
		private Button btnUP;
		private Button btnDown;
		private Button btnClose;
		private ChromiumWebBrowser browser;

		/// <summary>
		/// Points the default style key at this type, so WPF applies the style and template defined
		/// for SearchControl.
		/// </summary>
		static SearchControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchControl), new FrameworkPropertyMetadata(typeof(SearchControl)));
		}

		internal SearchControl(ChromiumWebBrowser _browser)
		{
			browser = _browser;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			txtSearch = this.FindTemplatePart<TextBox>(ResourceStrings.ResourceStrings.GetString(8410));
			if (txtSearch != null)
			{
				txtSearch.TextChanged += new TextChangedEventHandler(TxtSearch_TextChanged);
				txtSearch.PreviewKeyDown += new KeyEventHandler(TxtSearch_PreviewKeyDown);
			}
			btnUP = this.FindTemplatePart<Button>(ResourceStrings.ResourceStrings.GetString(8432));
			if (btnUP != null)
			{
				btnUP.Click += new RoutedEventHandler(BtnUP_Click);
			}
			btnDown = this.FindTemplatePart<Button>(ResourceStrings.ResourceStrings.GetString(8446));
			if (btnDown != null)
			{
				btnDown.Click += new RoutedEventHandler(BtnDown_Click);
			}
			btnClose = this.FindTemplatePart<Button>(ResourceStrings.ResourceStrings.GetString(8464));
			if (btnClose != null)
			{
				btnClose.Click += new RoutedEventHandler(BtnClose_Click);
			}
		}

		private void TxtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				WebBrowserExtensions.Find(browser, 0, txtSearch.Text, true, false, false);
			}
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			base.Visibility = Visibility.Collapsed;
			WebBrowserExtensions.StopFinding(browser, true);
			browser.Focus();
		}

		private void BtnDown_Click(object sender, RoutedEventArgs e)
		{
			WebBrowserExtensions.Find(browser, 0, txtSearch.Text, true, false, false);
		}

		private void BtnUP_Click(object sender, RoutedEventArgs e)
		{
			WebBrowserExtensions.Find(browser, 0, txtSearch.Text, false, false, false);
		}

		private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty box stops finding and clears the selection instead of searching for an
			// empty string.
			if (string.IsNullOrEmpty(txtSearch.Text))
			{
				WebBrowserExtensions.StopFinding(browser, true);
			}
			else WebBrowserExtensions.Find(browser, 0, txtSearch.Text, true, false, false);
		}

		/// <summary>
		/// txtSearch stays null until the template has been applied, hence the check.
		/// </summary>
		public void SetFocus()
		{
			if (txtSearch != null) txtSearch.Focus();
		}

		/// <summary>
		/// If the template lacks the named part, this returns a new element that is not in the
		/// visual tree, so the fields are non-null once OnApplyTemplate has run.
		/// </summary>
		private T FindTemplatePart<T>(string name) where T : FrameworkElement, new()
		{
			T element = this.GetTemplateChild(name) as T;
			if (element == null)
			{
				element = new T();
			}
			return element;
		}

		/// <summary>
		/// Re-runs a forward search with the box's current text.
		/// </summary>
		public void RefFind()
		{
			WebBrowserExtensions.Find(browser, 0, txtSearch.Text, true, false, false);
		}
	}
}
