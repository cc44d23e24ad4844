using QuadaFen.Models;
using QuadaFen.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureViewer : ContentPage
    {
        /// <summary>
        /// Shows the pictures of the list that have content, starting at the one at index of the
        /// whole list.
        /// </summary>
        public PictureViewer(List<PictureInfo> pictureList, int index)
        {
            // Set before InitializeComponent so the start position is bound with the items.
            BindingContext = new PictureViewerViewModel(pictureList, index);
            InitializeComponent();
        }

        /// <summary>
        /// Shows one picture on its own.
        /// </summary>
        public PictureViewer(PictureInfo picture) : this(new List<PictureInfo> { picture }, 0)
        {
        }
    }
}
