/*
 * A drag preview for the tabs of a CTab. It moves only horizontally, and as it moves it swaps the
 * dragged tab's data item with a neighbour once the dragged tab passes half of that neighbour.
 * While the preview is shown, the real tab container is hidden, and it is made visible again on
 * close. PlacementTarget must be the CTab, and Data must be the dragged data item.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DragPreview;
using Bribebex.WPF.Controls;

namespace TabDragging;

internal class TabDragPopup : DragPreviewPopup
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal override void UpdatePosition()
	{
		Point position = Mouse.GetPosition(PlacementTarget);
		HorizontalOffset = position.X - GetDragStartPoint().X;
		ReorderTabs();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal override void Show()
	{
		base.Show();
		// Data is looked up as an item of the CTab, so it must be the data item and not its
		// container.
		CTabItem cTabItem = (PlacementTarget as CTab).ItemContainerGenerator.ContainerFromItem(Data) as CTabItem;
		if (cTabItem != null)
		{
			cTabItem.Visibility = Visibility.Hidden;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal override void Close()
	{
		base.Close();
		CTabItem cTabItem = (PlacementTarget as CTab).ItemContainerGenerator.ContainerFromItem(Data) as CTabItem;
		if (cTabItem != null)
		{
			cTabItem.Visibility = Visibility.Visible;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void ReorderTabs()
	{
		CTab cTab = PlacementTarget as CTab;
		Point position = Mouse.GetPosition(cTab);
		int index = cTab.Items.IndexOf(Data);
		// A swap to the right is tried only when the item is found and is not the last one.
		if (index > -1 && index < cTab.Items.Count - 1)
		{
			CTabItem cTabItem = cTab.ItemContainerGenerator.ContainerFromIndex(index) as CTabItem;
			CTabItem rightItem = cTab.ItemContainerGenerator.ContainerFromIndex(index + 1) as CTabItem;
			Point positionInRightItem = Mouse.GetPosition(rightItem);
			// Compares the dragged tab's right edge, in the right neighbour's coordinates, with
			// that neighbour's midpoint. Example: width 100, grab X 30, cursor X -20 in rightItem
			// gives 100 - 50 = 50; with a neighbour 80 wide, 50 > 40 so they swap.
			if (cTabItem.ActualWidth - (GetDragStartPoint().X - positionInRightItem.X) > rightItem.ActualWidth / 2.0)
			{
				// Unbound tabs are edited through Items. A bound source is moved only if it is an
				// IList. Putting the neighbour at index shifts the dragged item one place right.
				if (cTab.ItemsSource == null)
				{
					object rightData = cTab.Items[index + 1];
					cTab.Items.Remove(rightData);
					cTab.Items.Insert(index, rightData);
				}
				else if (cTab.ItemsSource is IList list)
				{
					object rightData = list[index + 1];
					list.Remove(rightData);
					list.Insert(index, rightData);
				}
			}
		}
		// The check to the left still uses the index from before any swap to the right.
		if (index <= 0)
		{
			return;
		}
		CTabItem leftItem = cTab.ItemContainerGenerator.ContainerFromIndex(index - 1) as CTabItem;
		// Swaps left when the dragged tab's left edge (cursor X minus grab X, in leftItem's
		// coordinates) lies left of the left neighbour's midpoint.
		if (!(Mouse.GetPosition(leftItem).X - GetDragStartPoint().X < leftItem.ActualWidth / 2.0))
		{
			return;
		}
		object leftData;
		if (cTab.ItemsSource == null)
		{
			leftData = cTab.Items[index - 1];
			cTab.Items.Remove(leftData);
			cTab.Items.Insert(index, leftData);
		}
		else if (cTab.ItemsSource is IList sourceList)
		{
			leftData = sourceList[index - 1];
			sourceList.Remove(leftData);
			sourceList.Insert(index, leftData);
		}
	}
}
