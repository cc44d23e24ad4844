/*
 * Code-behind for the work-order application page that binds its entry, date and time controls to
 * a WorkOrderApplicationViewModel and sizes entry widths from the measured widths of their
 * containers. Three width routines run together on construction, on screen display changes, on
 * parent changes, on appearing and on binding-context changes, because rendered widths are known
 * only after layout. Each routine leaves widths alone while its container still reports a
 * non-positive width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.ViewModels;
using QuadaFen.Common;
using QuadaFen.Models;
using Xamarin.Essentials;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderApplicationPage : QuadaFen.Controls.ContentPageNoBack
    {
        private WorkOrderApplicationViewModel _viewModel;
        public WorkOrderApplicationPage()
        {
            InitializeComponent();
            ApplyBindings();

            // 添加屏幕方向变化的监听
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            // 添加父变化的监听
            this.ParentChanged += OnParentChanged;
        }

        /// <summary>
        /// Sets BindingContext before InitializeComponent, so the bindings applied next resolve
        /// against this view model right away; BindingContextChanged is hooked only afterwards, so
        /// the initial assignment does not reach OnBindingContextChanged and the layout updates are
        /// called directly instead.
        /// </summary>
        public WorkOrderApplicationPage(string machineNo,string machineModel,string endCustomerName,string reporterName)
        { 
            _viewModel = new WorkOrderApplicationViewModel(machineNo,machineModel,endCustomerName,reporterName);
            BindingContext = _viewModel;
            InitializeComponent();
            ApplyBindings();

            // 添加屏幕方向变化的监听
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            // 添加父变化的监听
            this.ParentChanged += OnParentChanged;

            // 确保新的 ViewModel 能触发更新
            BindingContextChanged += OnBindingContextChanged;

            // 触发初始更新
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        // 将输入控件绑定到 ViewModel 的属性
        private void ApplyBindings()
        {
            MachineNoEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.MachineNo));
            MachineModelEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.MachineModel));
            EndCustomerNameEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.EndCustomerName));
            ReportedByEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.ReportedBy));
            ReporterTelEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.ReporterTel));
            workOrderDatePicker.SetBinding(DatePicker.DateProperty, nameof(WorkOrderApplicationViewModel.ReportDate));
            workOrderTimePicker.SetBinding(TimePicker.TimeProperty, nameof(WorkOrderApplicationViewModel.ReportTime));
        }

        // **监听屏幕方向变化**
        private void OnMainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        /// <summary>
        /// Before layout, MachineNoEntry.Width is -1, which as a WidthRequest means no explicit
        /// request.
        /// </summary>
        private void MachineInfoEntryLayoutUpdate()
        {
            MachineModelEntry.WidthRequest = MachineNoEntry.Width;

            // Once the image has a rendered width, that width is pinned as its request; otherwise
            // the image borrows the machine-number entry's width.
            if (MachineNumImage.Width > 0)
            {
                MachineModelEntry.WidthRequest = MachineNoEntry.Width;
                MachineNumImage.WidthRequest = MachineNumImage.Width;
            }
            else
            {
                MachineNumImage.WidthRequest = MachineNoEntry.Width;
            }
        }

        /// <summary>
        /// Only EntryNoUnderline children are resized; other controls keep their own sizing.
        /// </summary>
        private void WorkOrderInfoGridLayoutUpdate()
        {
            double width = WorkOrderInfoGrid.Width; 
            if (width > 0)
            {
                // 对于2列和3列布局，每列宽度为Grid宽度的一半减去间距
                // 确定内容区域宽度（先减去左右内边距）
                double contentWidth = WorkOrderInfoGrid.Width - WorkOrderInfoGrid.Padding.Left - WorkOrderInfoGrid.Padding.Right;

                // 再考虑列间距
                double columnSpacing = WorkOrderInfoGrid.ColumnSpacing;

                // 计算每列宽度
                double columnWidth = 0;

                // 根据列数计算每列宽度
                if (WorkOrderInfoGrid.ColumnDefinitions.Count == 3)
                {
                    // 三列布局 - 每列宽度是内容区域宽度的1/3减去间距的2/3
                    columnWidth = (contentWidth - (columnSpacing * 2)) / 3;
                }
                else if (WorkOrderInfoGrid.ColumnDefinitions.Count == 2)
                {
                    // 两列布局 - 每列宽度是内容区域宽度的1/2减去间距的1/2
                    columnWidth = (contentWidth - columnSpacing) / 2;
                }

                // 为输入框设置宽度请求
                if (columnWidth > 0)
                {
                    foreach (var child in WorkOrderInfoGrid.Children)
                    {
                        if (child is QuadaFen.Controls.EntryNoUnderline)
                        {
                            var entry = (QuadaFen.Controls.EntryNoUnderline)child;

                            // 对于可见的输入框设置宽度
                            if (entry.IsVisible)
                            {
                                entry.WidthRequest = columnWidth;
                            }
                        }
                    }
                }
            }
        }

        // 优化计算方法，针对单列布局单独处理
        private void RepairInfoGridLayoutUpdate()
        {
            if (RepairInfoGrid.Width > 0)
            {
                double gridWidth = RepairInfoGrid.Width;

                // 单列布局 - 每个控件占满宽度
                double columnWidth = gridWidth;

                foreach (var child in RepairInfoGrid.Children)
                {
                    if (child is QuadaFen.Controls.EntryNoUnderline)
                    {
                        var entry = (QuadaFen.Controls.EntryNoUnderline)child;
                        entry.WidthRequest = columnWidth;
                    }
                }
            }
        }

        // 当页面显示时调用
        protected override void OnAppearing()
        {
            // Runs the updates after base.OnAppearing, when the page is about to show, so a layout
            // pass may already have given the grids real widths.
            base.OnAppearing();
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // The cast gives null when the new context is not a WorkOrderApplicationViewModel;
            // layout updates run regardless, since they depend only on control widths.
            _viewModel = BindingContext as WorkOrderApplicationViewModel;
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }
    }
}
