/*
 * Builds an image carousel from the instruction image paths that a view model supplies. The
 * constructor binds a new view model as the data context, and RefreshData asks it to reload its
 * data. Each combo box selection change clears the carousel and adds one uniformly stretched image
 * per path returned by GetSelectInstructions.
 */
using jalnoRo.Common.EnumFiles;
using zalbeNia.ViewModel;
using Panuon.WPF.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace zalbeNia.UserControls.Construction
{
    public partial class InstructCarousel : MenuPageControl
    {
        public InstructCarousel()
        {
            InitializeComponent();
            _viewModel = new InstructVm();
            this.DataContext = _viewModel;
        }

        #region Private-Prop
        private InstructVm _viewModel;
        #endregion

        public override EErrorCode RefreshData()
        {
            EErrorCode result = EErrorCode.OK;

            _viewModel.InitData();

            return result;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.pu_carousel.Items.Clear();

            foreach (var item in _viewModel.GetSelectInstructions())
            {
                var image = new Image();
                // Uri(string) needs an absolute URI or file path; a relative string throws
                // UriFormatException.
                image.Source = new BitmapImage(new Uri(item));
                image.Stretch = Stretch.Uniform;
                this.pu_carousel.Items.Add(image);

                // The reset runs inside the loop, once for each image added. If the selection
                // yields no paths, the carousel stays empty and neither index is reset.
                pu_carousel.CurrentIndex = 0;
                _viewModel.ImgIndex = 0;
            }
        }
    }
}
