/*
 * A menu item whose child items act as a single-choice group, each one shown in a checkable
 * CRadioMenuItem container. Clicking a child calls SelectItem, which unchecks the other containers
 * and stores the item in SelectedItem. SelectedItem binds two-way, and setting it checks the
 * matching container. Once containers are generated, the selection is applied again, so a value
 * set before its container existed still appears checked.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls.Properties;

namespace Bribebex.WPF.Controls;

public class CMenuItemSelector : MenuItem
{
	public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(CMenuItemSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

	public object SelectedItem
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return GetValue(SelectedItemProperty);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetValue(SelectedItemProperty, value);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static CMenuItemSelector()
	{
		// The selector itself never shows a check mark; only its generated children are checkable.
		MenuItem.IsCheckableProperty.OverrideMetadata(typeof(CMenuItemSelector), new FrameworkPropertyMetadata(false));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		// Matching below uses reference equality, so an equal but distinct object checks no
		// container.
		if (e.OldValue == e.NewValue)
		{
			return;
		}
		CMenuItemSelector cMenuItemSelector = sender as CMenuItemSelector;
		if (cMenuItemSelector == null)
		{
			return;
		}
		foreach (object item in cMenuItemSelector.Items)
		{
			if (item == e.NewValue)
			{
				// ContainerFromItem returns null until the container is generated;
				// OnContainerStatusChanged checks the container later in that case.
				MenuItem container = cMenuItemSelector.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
				if (container != null)
				{
					container.IsChecked = true;
				}
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public CMenuItemSelector()
	{
		base.ItemContainerGenerator.StatusChanged += OnContainerStatusChanged;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override DependencyObject GetContainerForItemOverride()
	{
		return new CRadioMenuItem();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override bool IsItemItsOwnContainerOverride(object item)
	{
		return item is CRadioMenuItem;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void SelectItem(object item)
	{
		foreach (object other in Items)
		{
			// All containers except the chosen item's are unchecked. The chosen one's check state
			// comes from the click itself.
			if (!object.Equals(other, item))
			{
				((MenuItem)ItemContainerGenerator.ContainerFromItem(other)).IsChecked = false;
			}
		}
		SelectedItem = item;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnContainerStatusChanged(object sender, EventArgs e)
	{
		// Acts only after generation completes, when ContainerFromItem can return the containers.
		if (base.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
		{
			return;
		}
		foreach (object current in base.Items)
		{
			if (SelectedItem != null && current == SelectedItem)
			{
				((MenuItem)ItemContainerGenerator.ContainerFromItem(current)).IsChecked = true;
			}
		}
	}
}
