/*
 * Collection of grid bar-manager actions that can be declared as a list and assigned to a grid
 * view through StylizedHelper's attached property.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.XtraPrinting;
using Bribebex.PBOXFAST.Infrastructure;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Bribebex.PTrade.Themes
{
	public class ActionCollection : Collection<IBarManagerControllerAction>
	{
	}
}
