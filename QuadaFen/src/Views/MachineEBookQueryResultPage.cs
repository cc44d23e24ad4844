using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;

namespace QuadaFen.Views
{
    /// <summary>
    /// The machine e-book H5 opened straight on the e-book list of one machine (from an equipment
    /// row), with the same e-book download as MachineEBookQueryPage.
    /// </summary>
    public class MachineEBookQueryResultPage : MachineEBookQueryPage
    {
        public MachineEBookQueryResultPage(string machineModelName, string serialNo)
            : base(Config.BaseH5Url + H5Page.MachineEBookQueryResultPage + H5Page.EBookQuery.Replace("{machineModel}", machineModelName).Replace("{serialNumber}", serialNo),
                   CurrentH5Page.MachineEBookListPage)
        {
            Logger.o.Info("MachineEBookQueryResultPage() " + machineModelName + " " + serialNo);
            Title = AppResources.MachineEBook;
        }
    }
}
