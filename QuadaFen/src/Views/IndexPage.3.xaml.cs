/*
 * Sets up the home page when it is constructed: it builds the XAML layout, binds named controls by
 * property name to whatever BindingContext the page receives, resets a shared static setting on
 * ConfigSet, and chooses which of each pair of menu elements is visible.
 */
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Models;
using System.Net.NetworkInformation;

using RestSharp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using QuadaFen.ViewModels;
using RestSharp.Authenticators;
using QuadaFen.ServiceReference;

using QuadaFen.WeChatService;
using QuadaFen.Services;
using QuadaFen.Views.WeChatViews;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;

using NLog;
using QuadaFen.Resx;
using QuadaFen.Views.WorkOrderViews;
using QuadaFen.WorkOrderSAPService;
using QuadaFen.Views.WorkOrderSAPViews;
using static QuadaFen.CPublicEnum;
using Octane.Xamarin.Forms.VideoPlayer;

using System.Web.Services;


namespace QuadaFen.Views
{
    public partial class IndexPage : ContentPage
    {  


        #region Private method

        /// <summary>
        /// 構造
        /// </summary>
        public IndexPage()
        {
            Debug.AutoFlush = true;            

            // This must run before ApplyBindings, because it creates the named controls that
            // ApplyBindings uses.
            InitializeComponent();

            ApplyBindings();

            // This static field is shared and is reset to 0 each time a page is constructed.
            ConfigSet.mChangePageController = 0;

            // In each pair, the _en element is shown and the _cn element hidden.
            meun_cn.IsVisible = false;
            meun_en.IsVisible = true;

            meun_cn2.IsVisible = false;
            meun_en2.IsVisible = true;

        }

        /// <summary>
        /// Binds the named controls to the IndexViewModel
        /// </summary>
        private void ApplyBindings()
        {
            // Binding paths are plain strings, so a misspelled or missing property leaves the
            // control at its default value without an error.
            HomepageRefreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
            HomepageRefreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            DispatchingCountLabel.SetBinding(Label.TextProperty, "DispatchingCount");
            DeparturingCountLabel.SetBinding(Label.TextProperty, "DeparturingCount");
            ExecutingCountLabel.SetBinding(Label.TextProperty, "ExecutingCount");

            WorkOrderNoLabel.SetBinding(Label.TextProperty, "WorkOrderNo");
        }


        #endregion



    }
}
