/*
 * Stacks tab containers and keeps a dictionary from each child's position to that child when it is
 * a CTabContainerItem. Measure rebuilds the dictionary when its count stops matching the children
 * (with caching on) or while Update runs. Each tab then gets a new TranslateTransform, its index
 * and the summed widths of the tabs before it. On first load, Update runs, every cached tab is
 * given this panel, and the first is asked to select itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bribebex.WPF.Controls
{
    public class CTabPanel:System.Windows.Controls.StackPanel
    {
        /// <summary>
        /// Set after the first Loaded handling, so any later Loaded event returns early.
        /// </summary>
        private bool IsInitialized;
        public static readonly DependencyProperty FluidMoveDurationProperty = DependencyProperty.Register("FluidMoveDuration", typeof(Duration),
          typeof(CTabPanel), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(200))));

        /// <summary>
        /// When true, a change in child count triggers a cache rebuild on the next measure.
        /// </summary>
        private bool IsUseContainerItemCacheDict = true;
        /// <summary>
        /// True only for the duration of Update's Measure call, forcing a rebuild whatever the
        /// counts.
        /// </summary>
        private bool IsUpdatingAllContainerItems;
        private Dictionary<int, CTabContainerItem> _ContainerItemCache = new Dictionary<int, CTabContainerItem>();

        public CTabPanel()
        {
            this.Loaded += CTabPanel_Loaded;
        }

        internal bool GetNeedsLayoutRefresh()
        {
            return IsUseContainerItemCacheDict;
        }

        internal void SetNeedsLayoutRefresh(bool value)
        {
            IsUseContainerItemCacheDict = value;
        }

        internal bool GetIsUpdating()
        {
            return IsUpdatingAllContainerItems;
        }

        internal void SetIsUpdating(bool value)
        {
            IsUpdatingAllContainerItems = value;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers' changes alter what the panel
        /// itself uses.
        /// </summary>
        internal Dictionary<int, CTabContainerItem> GetItemsByIndex()
        {
            return _ContainerItemCache;
        }

        internal void SetItemsByIndex(Dictionary<int, CTabContainerItem> value)
        {
            _ContainerItemCache = value;
        }

        public Duration FluidMoveDuration
        {
            get { return (Duration)GetValue(FluidMoveDurationProperty); }
            set { SetValue(FluidMoveDurationProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            if ((this.InternalChildren.Count != _ContainerItemCache.Count && this.IsUseContainerItemCacheDict)
                || this.IsUpdatingAllContainerItems)
            {
                // Running left edge: with tab widths 100 and 80, the tabs get base offsets 0 and
                // 100.
                double offset = 0;
                _ContainerItemCache.Clear();
                for (int i = 0; i < this.InternalChildren.Count; i++)
                {
                    var tab = this.InternalChildren[i] as CTabContainerItem;
                    if (tab != null)
                    {
                        tab.RenderTransform = new TranslateTransform();
						tab.SetBaseOffset(offset);
						tab.SetIndex(i);
                        _ContainerItemCache[i] = tab;
                        offset += tab.GetTotalWidth();
                    }
                }
            }
            return size;
        }

        public void Update()
        {
            IsUpdatingAllContainerItems = true;
            // Infinite width lets the tabs measure unconstrained, while the height stays at the
            // current rendered height.
            this.Measure(new Size(Double.PositiveInfinity, this.ActualHeight));
            IsUpdatingAllContainerItems = false;
        }

        private void CTabPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsInitialized)
            {
                return;
            }
            Update();
            // Relies on Update having just filled the cache under keys 0 to Count-1.
            for (int i = 0; i < _ContainerItemCache.Count; i++)
            {
                var tab = _ContainerItemCache[i];
                tab.SetTabPanel(this);
                if (i == 0)
                {
                    tab.SelectIfAllowed();
                }
            }
            IsInitialized = true;
        }
    }
}
