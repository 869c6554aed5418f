/*
 * Makes a UI element draggable. A left-button press records the start point. A mouse move beyond
 * the system drag distance shows a DragDropAdorner and runs a blocking DoDragDrop with the item
 * made by CreateDockItem. While the drag runs, QueryContinueDrag refreshes the adorner layer so
 * the copy follows the cursor, and GiveFeedback forces an arrow cursor. The adorner is removed and
 * IsDragging reset once DoDragDrop returns.
 */
using System;

using System.Windows;

using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Interactivity;
using Bribebex.WPF.Controls.Adorners;

namespace Bribebex.WPF.Controls.Behaviors
{
    /// <summary>
    /// 可拖动元素的行为，实现拖动效果。
    /// </summary>
    public class DraggableElementBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Non-null only while a drag is in progress; QueryContinueDrag uses it as that signal.
        /// </summary>
        private AdornerLayer CurtelveTornerLayer { get; set; }
        private Point DragStartPoint { get; set; }

        /// <summary>
        /// Used as the data format name when the created item is placed in the DataObject.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 获取或设置是否正在进行拖拽操作。
        /// </summary>
        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => this.SetValue(IsDraggingProperty, value);
        }

        /// <summary>
        /// 获取或设置被拖动的数据。
        /// </summary>
        public object Data
        {
            get => GetValue(DataProperty);
            set => this.SetValue(DataProperty, value);
        }

        /// <summary>
        /// 创建dockItem 委托
        /// </summary>
        public Func<DockItem> CreateDockItem
        {
            get => (Func<DockItem>)GetValue(CreateDockItemProperty);
            set => this.SetValue(CreateDockItemProperty, value);
        }

        #region IsDraggingProperty

        /// <summary>
        /// IsDraggingProperty的依赖属性标识，用于管理对象属性的元数据。当对象已拖动到对象时，获取或设置此属性的值该对象在拖动操作中的效果。
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register(nameof(IsDragging),
                typeof(bool),
                typeof(DraggableElementBehavior),
                new PropertyMetadata(false));

        #endregion

        #region DataProperty

        /// <summary>
        /// DataProperty的依赖属性标识，用于管理对象属性的元数据。当对象在可拖动操作期间发生拖动时，用于获取或设置可拖放数据值该对象。
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(nameof(Data),
                typeof(object),
                typeof(DraggableElementBehavior));

        #endregion

        #region CreateDockItemProperty

        /// <summary>
        /// CreateDockItemProperty 依赖属性
        /// </summary>
        public static readonly DependencyProperty CreateDockItemProperty =
            DependencyProperty.Register(nameof(CreateDockItem), typeof(Func<DockItem>), typeof(DraggableElementBehavior));
        #endregion

        /// <summary>
        /// 当附加到依赖对象时，运行： <see cref="Behavior.OnAttached"/>
        /// </summary>
        /// <remarks>
        /// 当行为附加到其 <see cref="System.Windows.Interactivity.Behavior.AssociatedObject"/> 并且 <see cref="System.Windows.Interactivity.Behavior.AssociatedObject"/> 成功设置后引发此事件。
        /// 因为此行为在处理设计时渐近时依赖于此事件，所以这种情况通常发生在派生类。
        /// </remarks>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.GetPosition_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove += this.StartDrag_PreviewMouseMove;
            this.AssociatedObject.PreviewQueryContinueDrag += this.QueryContinueDrag_PreviewQueryContinueDrag;
            this.AssociatedObject.PreviewGiveFeedback += this.GiveFeedback_PreviewGiveFeedback;
        }

        /// <summary>
        /// 当从依赖对象中分离行为时，运行： <see cref="Behavior.OnDetaching"/>
        /// </summary>
        /// <remarks>
        /// 当 <see cref="System.Windows.Interactivity.Behavior.AssociatedObject"/> 为空时引发此事件。
        /// 在处理设计时关闭事件时，因为此行为依赖于此事件，所以这种情况通常发生在派生类中。
        /// </remarks>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.GetPosition_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove -= this.StartDrag_PreviewMouseMove;
            this.AssociatedObject.PreviewQueryContinueDrag -= this.QueryContinueDrag_PreviewQueryContinueDrag;
            this.AssociatedObject.PreviewGiveFeedback -= this.GiveFeedback_PreviewGiveFeedback;
        }

        /// <summary>
        /// 当鼠标左键按下时，执行。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetPosition_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is relative to the element, matching the position read later in the
            // move handler and the offset the adorner uses.
            this.DragStartPoint = e.GetPosition(this.AssociatedObject);
        }

        /// <summary>
        /// 当鼠标在圆角矩形范围内按下左键并且移动一定的距离，执行。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartDrag_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // IsDragging guards against starting a second drag from mouse moves that arrive while
            // DoDragDrop is still running.
            if (e.LeftButton == MouseButtonState.Pressed
                && !this.IsDragging)
            {
                Point position = e.GetPosition(this.AssociatedObject);

                // Either axis alone can trigger the drag: with a 4-unit threshold, a move from
                // (10,10) to (14,11) starts it because the X change reaches 4.
                if (Math.Abs(position.X - this.DragStartPoint.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - this.DragStartPoint.Y) >= SystemParameters.MinimumVerticalDragDistance)
                {
                    IsDragging = true;


                    // The start point becomes the adorner's offset, so the copy is held where the
                    // user grabbed it.
                    var adorner = new DragDropAdorner(this.AssociatedObject,
                        this.DragStartPoint);

                    this.CurtelveTornerLayer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
                    this.CurtelveTornerLayer.Add(adorner);

                    // When CreateDockItem is not set, or returns null, the DataObject carries no
                    // data.
                    var item = this.CreateDockItem?.Invoke();
                    var dataObject = item != null ? new DataObject(this.Format, item) : new DataObject();
                    // DoDragDrop blocks until the drop completes or is cancelled, and only a Move
                    // effect is offered.
                    DragDrop.DoDragDrop(this.AssociatedObject, dataObject, DragDropEffects.Move);

                    // Cleanup runs after DoDragDrop returns, whether the drop succeeded or not.
                    this.CurtelveTornerLayer.Remove(adorner);
                    this.CurtelveTornerLayer = null;
                    IsDragging = false;
                }
            }
        }

        /// <summary>
        /// 查询拖动继续操作时，执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryContinueDrag_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (this.CurtelveTornerLayer != null)
            {
                // QueryContinueDrag fires repeatedly during the drag, and each layer update
                // re-renders the adorner at the current cursor position.
                this.CurtelveTornerLayer.Update();
            }
        }

        /// <summary>
        /// 提供反馈
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GiveFeedback_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Default drag cursors are replaced by a plain arrow whatever the drop effect, and
            // marking the event handled stops further cursor handling.
            e.UseDefaultCursors = false;
            Mouse.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

    }
}
