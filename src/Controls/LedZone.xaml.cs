/*
 * Shows a labelled list whose items can be dragged between zones. A left-button press stores the
 * pointer position. Moving with the button held past the system drag distances hit-tests the list
 * for the item under the pointer and starts a move drag that carries the source list and that
 * item. Dropping on the list or on its label removes the item from the source list, appends it to
 * this zone's list and raises ItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MOD.Controls {
    /// <summary>
    ///   Interaction logic for LedZone.xaml
    /// </summary>
    public partial class LedZone : UserControl {
        /// <summary>
        /// Pointer position at the last left-button press, relative to the root element. Each move
        /// compares against it to decide whether a drag has started.
        /// </summary>
        private Point startPoint;

        public LedZone() { InitializeComponent(); }

        [Browsable(true)]
        public event EventHandler ItemsChanged;

        /// <summary>
        /// Starts each handler with BeginInvoke and does not wait for it, so subscribers run on
        /// other threads and may finish in any order. With no subscribers nothing happens.
        /// </summary>
        private void OnItemsChanged() {
            if (ItemsChanged == null)
                return;

            Delegate[] invocationList = ItemsChanged.GetInvocationList();
            foreach (EventHandler handler in invocationList) {
                handler.BeginInvoke(this, EventArgs.Empty, null, null);
            }
        }

        public string Text { get { return Label.Text; } set { Label.Text = value; } }

        private void List_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            startPoint = e.GetPosition(null);
        }

        private void List_MouseMove(object sender, MouseEventArgs e) {
            Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed) {
                // For example, if the minimum horizontal distance were 4, a 5-pixel sideways move
                // would start a drag, but a 3-pixel move on both axes would not.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) {
                    var listBox = (ListBox)sender;

                    object item = GetDataFromListBox(listBox, e.GetPosition(listBox));
                    var dragData = new DragData { Source = listBox, Item = item };
                    if (item != null)
                        DragDrop.DoDragDrop(listBox, dragData, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Climbs from the hit element through its visual parents until the generator maps one to
        /// an item, so a press on text inside an item still finds that item. It returns null when
        /// nothing is hit or when the climb reaches the list box itself, as with empty space below
        /// the items.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point) {
            var element = source.InputHitTest(point) as UIElement;
            if (element != null) {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue) {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    if (element == source)
                        return null;
                }

                if (data != DependencyProperty.UnsetValue)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Finds a parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="current">A direct or indirect child of the needed item.</param>
        /// <returns>The first parent item that matches the submitted type parameter.
        /// If not matching item can be found, a null reference is being returned.</returns>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject {
            do {
                if (current is T) {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }

        /// <summary>
        /// Refuses the drop when the payload has no DragData or when the event's source is the
        /// sender itself.
        /// </summary>
        private void List_DragEnter(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent(typeof(DragData)) ||
                sender == e.Source) {
                e.Effects = DragDropEffects.None;
            }
        }

        private struct DragData {
            public ListBox Source;
            public object Item;
        }

        /// <summary>
        /// Dropping on the list moves the item there from its source list, as on the header.
        /// </summary>
        private void List_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DragData))) {
                var dragData = (DragData)e.Data.GetData(typeof(DragData));

                // The item is removed before it is added, so dropping it onto its own list moves
                // it to the end.
                dragData.Source.Items.Remove(dragData.Item);
                (sender as ListBox).Items.Add(dragData.Item);
                OnItemsChanged();
            }
        }

        /// <summary>
        /// Marking the preview handled keeps later drag-over handlers on the label from running for
        /// this event.
        /// </summary>
        private void Label_PreviewDragOver(object sender, DragEventArgs e) { e.Handled = true; }

        private void Label_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DragData))) {
                var dragData = (DragData)e.Data.GetData(typeof(DragData));

                dragData.Source.Items.Remove(dragData.Item);
                List.Items.Add(dragData.Item);
                OnItemsChanged();
            }
        }
    }
}
