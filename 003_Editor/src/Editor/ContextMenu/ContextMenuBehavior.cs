/*
 * Keeps an AvalonEdit TextEditor's context menu in step with the caret. Each caret move is copied
 * into the CaretPosition dependency property. A right click first moves the caret to the clicked
 * point, and each opening of the menu refreshes its ItemsSource binding, so the items are rebuilt
 * for where the user clicked. The handlers are hooked in OnAttached and removed in OnDetaching.
 */
using ICSharpCode.AvalonEdit;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Jalmenex.STEditor.Editor.ContextMenu
{
    public class ContextMenuBehavior : Behavior<TextEditor>
    {
        /// <summary>
        /// Bindable mirror of the caret offset, written on every caret move, so a two-way binding
        /// lets a view model read where the menu was opened.
        /// </summary>
        public static readonly DependencyProperty CaretPositionProperty = DependencyProperty.Register(nameof(CaretPosition), typeof(int), typeof(ContextMenuBehavior), new PropertyMetadata(default(int)));

        public int CaretPosition
        {
            get { return (int)GetValue(CaretPositionProperty); }
            set { SetValue(CaretPositionProperty, value); }
        }       

        public static readonly DependencyProperty MenuItemViewModelFactoryProperty = DependencyProperty.Register(nameof(MenuItemViewModelFactory), typeof(MenuItemViewModelFactory), typeof(ContextMenuBehavior), new PropertyMetadata(null));

        public MenuItemViewModelFactory MenuItemViewModelFactory
        {
            get { return (MenuItemViewModelFactory)GetValue(MenuItemViewModelFactoryProperty); }
            set { SetValue(MenuItemViewModelFactoryProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ContextMenuOpening += OnContextMenuOpening;
            AssociatedObject.TextArea.Caret.PositionChanged += OnCaretPositionChanged;
            AssociatedObject.MouseRightButtonDown += OnMouseRightButtonDown;
            // Replaces any factory set or bound beforehand with one built for this editor, once
            // AssociatedObject is available.
            MenuItemViewModelFactory = new MenuItemViewModelFactory(AssociatedObject);
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Makes the menu's ItemsSource binding re-read its source just before display; this
            // relies on the editor having a ContextMenu whose ItemsSource is bound.
            var menuItemsSource = AssociatedObject.ContextMenu.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            menuItemsSource.UpdateTarget();
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Calls the private SetCaretOffsetToMousePosition of the library's internal
            // SelectionMouseHandler by reflection, so a right click moves the caret, and with it
            // CaretPosition, to the click point before the menu opens.
            if(AssociatedObject.TextArea.ActiveInputHandler is ICSharpCode.AvalonEdit.Editing.TextAreaDefaultInputHandler defaultInputHandler)
            {
                // Any exception from the type check, the method lookup or the invoke is swallowed,
                // and the caret stays where it was.
                try
                {
                // Acts only when the mouse selection handler is exactly the library's
                // SelectionMouseHandler type; with any other handler the caret is left as is.
                if (defaultInputHandler.MouseSelection.GetType() != typeof(ICSharpCode.AvalonEdit.Editing.TextAreaDefaultInputHandler).Assembly.GetType("ICSharpCode.AvalonEdit.Editing.SelectionMouseHandler"))
                    return;

                var method = defaultInputHandler.MouseSelection.GetType().GetMethod("SetCaretOffsetToMousePosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, System.Type.DefaultBinder, new[] { typeof(MouseEventArgs)}, new System.Reflection.ParameterModifier[0]);
                method.Invoke(defaultInputHandler.MouseSelection, new[] { e });
                }
                catch(Exception) {}
            }

        }

        private void OnCaretPositionChanged(object sender, EventArgs e)
        {
            CaretPosition = AssociatedObject.TextArea.Caret.Offset;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unhooks the same three handlers so the editor keeps no references back to this
            // behavior.
            AssociatedObject.ContextMenuOpening -= OnContextMenuOpening;
            AssociatedObject.TextArea.Caret.PositionChanged -= OnCaretPositionChanged;
            AssociatedObject.MouseRightButtonDown -= OnMouseRightButtonDown;
        }
    }
}
