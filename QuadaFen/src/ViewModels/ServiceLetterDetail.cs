/*
 * Plain data holder for a service letter entry: its publication number, file ID and file name,
 * with no logic of its own.
 */
using QuadaFen.Services;
using QuadaFen.Models;
using QuadaFen.Api;
using QuadaFen.Util;
using QuadaFen.Views;
using QuadaFen.Resources;
using Xamarin.Forms;
using Cmd = Xamarin.Forms.Command;
using System.Diagnostics.CodeAnalysis;

namespace QuadaFen.ViewModels
{
    [SuppressMessage("Major Bug", "S3925:\"ISerializable\" should be implemented correctly", Justification = "<Pending>")]
    public class ServiceLetterDetail
    {
        public string PublicationNo { get; set; }
        public string FileID { get; set; }

        public string FileName { get; set; }
    }
}
