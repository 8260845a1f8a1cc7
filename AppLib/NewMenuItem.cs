using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace AppLib
{
    /// <summary>
    /// An entry of the main menu: a root with sub-items, or a page with its context actions.
    /// Dispose disposes the sub-items and the page and its view model.
    /// </summary>
    public class NewMenuItem : ViewModelBase
    {
        private Page _page;

        public NewMenuItem(string header, string headerKey)
        {
            Header = header;
            HeaderKey = headerKey;
        }

        /// <summary>
        /// Creates the page of the type at once.
        /// </summary>
        public NewMenuItem(string header, string headerKey, Type viewType) : this(header, headerKey)
        {
            ViewType = viewType;
            _page = (Page)Activator.CreateInstance(viewType);
        }

        public NewMenuItem(string header, string headerKey, Page page) : this(header, headerKey)
        {
            _page = page;
        }

        public string Header { get; }
        public string HeaderKey { get; }
        public Type ViewType { get; }
        public bool IsPinViewVisible { get; set; }
        public ObservableCollection<NewMenuItem> Items { get; } = new ObservableCollection<NewMenuItem>();
        public ObservableCollection<ContextMenuItem> ContextMenuItems { get; } = new ObservableCollection<ContextMenuItem>();

        public Page Page
        {
            get { return _page; }
            set
            {
                _page = value;
                OnPropertyChanged("Page");
            }
        }

        protected override void OnDispose()
        {
            foreach (var item in Items)
                item.Dispose();
            (_page as IDisposable)?.Dispose();
            (_page?.DataContext as IDisposable)?.Dispose();
        }
    }

    public class ContextMenuItem
    {
        public ICommand Command { get; set; }
        public object Content { get; set; }
        public string StringIcon { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool HasContextMenu { get; set; }
        public object ContextContent { get; set; }
    }
}
