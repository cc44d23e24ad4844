/*
 * Holds the filter choices for a work-order list: selected service departments, work-order source,
 * site flag and search text. The constructor starts an asynchronous load of departments into
 * ServiceDepartmentList and exposes that task as Initialization. The department command shows a
 * multi-select picker over that same collection, so the checks made in the picker stay on the
 * items. It then joins the checked names into SelectedServiceDepartmentList.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Models;
using QuadaFen.Util;
using QuadaFen.Views;

namespace QuadaFen.ViewModels
{
    public class WorkOrderFilterViewModel : BaseViewModel
    {
        public Task Initialization { get; private set; }

        private DateTime? lastTapTime;

        private string _selectedServiceDepartmentList;
        public string SelectedServiceDepartmentList
        {
            get => _selectedServiceDepartmentList;
            set => SetProperty(ref _selectedServiceDepartmentList, value);
        }

        /// <summary>
        /// '全部' is the starting value for both the source and the site filter; the list view model
        /// passes these strings straight into its query.
        /// </summary>
        private String workOrderSource = "全部";
        public string WorkOrderSource
        {
            get => workOrderSource;
            set { SetProperty(ref workOrderSource, value); }
        }

        private string siteOrNot = "全部";
        public string SiteOrNot
        {
            get => siteOrNot;
            set { SetProperty(ref siteOrNot, value); }
        }

        private string searchCriteria;
        public string SearchCriteria
        {
            get => searchCriteria; set
            {
                // Empty text is stored as null, so queries receive null instead of an empty
                // string.
                if (string.IsNullOrEmpty(value))
                {
                    SetProperty(ref searchCriteria, null);
                }
                else
                {
                    SetProperty(ref searchCriteria, value);
                }
            }
        }
        public Command SelectDepartmentCommand { get; }

        private readonly ServiceDepartmentDataStore serviceDepartmentDataStore;

        public WorkOrderFilterViewModel()
        {
            Logger.o.Info("AllWorkOrderViewModel()");

            SelectDepartmentCommand = new Command(OnSelectDepartmentCommand);

            ServiceDepartmentList = new FullyObservableCollection<MultPickerItem>();
            serviceDepartmentDataStore = Utility.GetServiceDepartmentDataStore();
            Initialization = InitializeAsync();
        }

        public FullyObservableCollection<MultPickerItem> ServiceDepartmentList { get; set; }

        /// <summary>
        /// Each department becomes an unchecked, visible picker item whose ReferredObject keeps the
        /// department itself; the list view model casts it back to read Id. A null result leaves
        /// the list empty.
        /// </summary>
        private async Task InitializeAsync()
        {
            Logger.o.Info("AllWorkOrderViewModel.InitializeAsync");
            var itemList = await serviceDepartmentDataStore.GetServiceDepartmentsAsync();
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    var newItem = new MultPickerItem()
                    {
                        IsChecked = false,
                        IsVisible = true,
                        Text = item.DepartmentName,
                        ReferredObject = item
                    };
                    ServiceDepartmentList.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Taps within 500 ms of the last accepted one are ignored. After the picker closes, the
        /// texts of checked items are joined in list order with ', '. For example, A and C checked
        /// gives "A, C", and none checked gives an empty string.
        /// </summary>
        private async void OnSelectDepartmentCommand(object obj)
        {
            Logger.o.Info("AllWorkOrderViewModel.OnSelectDepartmentCommand");

            if (lastTapTime != null && lastTapTime.Value.AddMilliseconds(500d) > DateTime.Now)
                return;

            lastTapTime = DateTime.Now;

            await PopupMultiPicker.DisplayAsync(ServiceDepartmentList, AppResources.SelectSerivceMember);
            int checkedCount = 0;
            StringBuilder sb = new StringBuilder(String.Empty);

            foreach (var item in ServiceDepartmentList)
            {
                if (item.IsChecked)
                {
                    if (checkedCount > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(item.Text);
                    checkedCount++;
                }
            }
            SelectedServiceDepartmentList = sb.ToString();
        }
    }
}
