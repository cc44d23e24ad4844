/*
 * Builds the list for a picture viewer, keeping only entries whose HasPicture is set and
 * converting the caller's starting index into the filtered list.
 */
using System.Collections.Generic;
using QuadaFen.Models;

namespace QuadaFen.ViewModels
{
    public class PictureViewerViewModel : BaseViewModel
    {
        public List<PictureInfo> PictureList { get; set; }
        public int SelectedIndex { get; set; }

        public PictureViewerViewModel(List<PictureInfo> pictureListInfo, int InitialIndex)
        {
            PictureList = new List<PictureInfo>();

            int originIndex = 0;
            int currentIndex = 0;
            foreach (var pictureInfo in pictureListInfo)
            {
                if (pictureInfo.HasPicture)
                {
                    PictureList.Add(pictureInfo);
                    // Example: HasPicture no, yes, yes with InitialIndex 2 gives SelectedIndex 1.
                    // If the initial entry has no picture, SelectedIndex stays 0.
                    if (InitialIndex == originIndex)
                    {
                        SelectedIndex = currentIndex;
                    }
                    currentIndex++;
                }
                originIndex++;
            }
        }

    }
}
