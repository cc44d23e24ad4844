/*
 * Shows a page bound to a view model built from a work order segment and the available members,
 * and has that view model return its results whenever the page disappears.
 */
using QuadaFen.Models;
using QuadaFen.ViewModels;

using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceMemberPage : ContentPage
    {
        ServiceMemberViewModel serviceMemberViewModel = null;
        
        public ServiceMemberPage(WorkOrderSegment woSegment, List<ServiceMember> availableMembers)
        {
            InitializeComponent();
            // Kept in a field so OnDisappearing reaches the same instance the page binds to.
            serviceMemberViewModel = new ServiceMemberViewModel(woSegment, availableMembers);
            BindingContext = serviceMemberViewModel;
        }

        protected override void OnDisappearing()
        {
            // This runs on every disappearance, so it can run more than once per page.
            serviceMemberViewModel.ReturnResults();
            base.OnDisappearing();
        }
        
    }
}
