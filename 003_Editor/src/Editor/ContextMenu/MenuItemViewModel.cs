/*
 * Immutable view model for one context-menu item, holding a header, an optional image, child items
 * for a submenu and a command that runs the given action.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

namespace Jalmenex.STEditor.Editor.ContextMenu
{
    public class MenuItemViewModel : ViewModelBase
    {
        private readonly Action _menuCommand;

        internal MenuItemViewModel(Action menuCommand, object header, IEnumerable<MenuItemViewModel> children = null, Image image = null)
        {
            _menuCommand = menuCommand;
            Header = header;
            // A null children argument gives an empty collection, so Children is never null.
            Children = new ObservableCollection<MenuItemViewModel>(children ?? Enumerable.Empty<MenuItemViewModel>());
            Image = image;
            // RelayCommand is given no CanExecute predicate, so the item is always enabled.
            Command = new RelayCommand(_menuCommand);
        }       

        public object Header { get; }

        public ObservableCollection<MenuItemViewModel> Children { get; }

        public ICommand Command { get; }

        public Image Image { get; }
    }
}
