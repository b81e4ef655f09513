/*
 * A view model for the drawing canvas. It holds the drawn items and the selection, plus flags for
 * multi-select, selection mode and the properties panel. It also keeps zoom limits, scroll factor,
 * scale and pan offset as bindable properties. The two delete commands call whatever Action
 * delegates the owner has assigned to DeleteRow and DeleteCol. Changes to DrawItems raise a NoData
 * notification.
 */
using Panuon.WPF.UI;
using RichCanvas;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows;

namespace zalbeNia
{
    public class CanvasVm : ObservableObject
    {

        /// <summary>
        /// Both collection handlers are hooked here to the collections that exist at construction.
        /// </summary>
        public CanvasVm()
        {
            CanSelectMultipleItems = true;
            SelectedItems = new ObservableCollection<Drawable>();
            SelectedItems.CollectionChanged += SelectedItemsChanged;
            DrawItems.CollectionChanged += DrawItems_CollectionChanged;
        }
        private bool _canSelectMultipleItems;
        private bool _showProperties;
        private bool _selectionEnabled;
        private Drawable _selectedItem;
        private RelayCommand deleteRowCommand;
        private RelayCommand deleteColCommand;
        public bool ShowProperties
        {
            get
            {
                return _showProperties;
            }
            set
            {
                SetProperty(ref _showProperties, value);
            }
        }

        public bool CanSelectMultipleItems
        {
            get
            {
                return _canSelectMultipleItems;
            }
            set
            {
                SetProperty(ref _canSelectMultipleItems, value);
            }
        }

        public bool SelectionEnabled
        {
            get
            {
                return _selectionEnabled;
            }
            set
            {
                SetProperty(ref _selectionEnabled, value);
            }
        }
        public Drawable SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Any non-null selection also opens the properties panel, and clearing the
                // selection closes it.
                SetProperty(ref _selectedItem, value);
                ShowProperties = value != null;
            }
        }
        private void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// NoData is computed on each read. Its change notification comes from
        /// DrawItems_CollectionChanged, not from a setter.
        /// </summary>
        public Boolean NoData
        {
            get
            {
                return DrawItems.Count == 0;
            }
        }
        private ObservableCollection<Drawable> m_drawItems = new ObservableCollection<Drawable>();
        public ObservableCollection<Drawable> DrawItems { get { return m_drawItems; } set { m_drawItems = value; } }
        private void DrawItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("NoData");
        }       

        public ObservableCollection<Drawable> SelectedItems { get; }

        public ICommand DeleteRowCommand
        {
            // The command is created on first access and captures the DeleteRow delegate current
            // at that moment. DeleteRow must therefore be assigned before the command is first
            // read. ModuleEditVm assigns it in its constructor.
            get { return deleteRowCommand ?? (deleteRowCommand = new RelayCommand(DeleteRow)); }
        }
        public ICommand DeleteColCommand
        {
            get { return deleteColCommand ?? (deleteColCommand = new RelayCommand(DeleteCol)); }
        }
        /// <summary>
        /// Assigned by the owning view model. DeleteColCommand invokes it.
        /// </summary>
        public Action DeleteCol
        {
            get;
            set;
        }
        public Action DeleteRow
        {
            get;
            set;
        }
        /// <summary>
        /// Width and Height are plain properties that raise no change notification.
        /// </summary>
        public double Width
        {
            get;
            set;
        }
        public double Height
        {
            get;
            set;
        }
        // 缩放系数(小于1缩小,大于1放大)
        private string _maxScale;
        public string MaxScale
        {
            get
            {
                return _maxScale;
            }
            set
            {
                SetProperty(ref _maxScale, value);
            }
        }
        /// <summary>
        /// Starts at 1.
        /// </summary>
        private double _scale=1;       
        public double Scale
        {
            get
            {   
                return _scale;
            }
            set
            {
                SetProperty(ref _scale, value);
            }
        }
        /// <summary>
        /// The lower zoom limit is kept as a string, defaulting to "0.05".
        /// </summary>
        private string _minScale = "0.05";        
        public string MinScale
        {
            get
            {
                return _minScale;
            }
            set
            {
                SetProperty(ref _minScale, value);
            }
        }
        // 滚动条系数(小于1拖动时变化慢,大于1变化快)
        private string _scrollFactor;
        public string ScrollFactor
        {
            get
            {
                return _scrollFactor;
            }
            set
            {
                SetProperty(ref _scrollFactor, value);
            }
        }

        /// <summary>
        /// The pan offset raises change notification through SetProperty.
        /// </summary>
        private Point _translateOffset;
        public Point TranslateOffset
        {
            get
            {
                return _translateOffset;
            }
            set
            {
                SetProperty(ref _translateOffset, value);
            }
        }
    }
}
