/*
 * Builds the row template for the work order log list, where each row is a cell stacking four
 * labels bound to one log entry's segment number, changer, change history and change time.
 */
using QuadaFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderLogPage : ContentPage
    {
        private static DataTemplate CreateLogItemTemplate()
        {
            // The factory lambda runs for every cell the template creates, so each row gets its
            // own label instances.
            return new DataTemplate(() =>
            {
                var segNoLabel = new Label();
                // Bindings resolve against the cell's binding context, the list item, by property
                // name.
                segNoLabel.SetBinding(Label.TextProperty, nameof(WorkOrderLogInfo.SegNo));

                var changedByLabel = new Label();
                changedByLabel.SetBinding(Label.TextProperty, nameof(WorkOrderLogInfo.ChangedBy));

                var changedHistoryLabel = new Label();
                changedHistoryLabel.SetBinding(Label.TextProperty, nameof(WorkOrderLogInfo.ChangedHistory));

                var changedOnLabel = new Label();
                // No string format is set, so the value shows in its default text form.
                changedOnLabel.SetBinding(Label.TextProperty, nameof(WorkOrderLogInfo.ChangedOn));

                // A default StackLayout is vertical, so the children order is the top-to-bottom
                // order on screen.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children =
                        {
                            segNoLabel,
                            changedByLabel,
                            changedHistoryLabel,
                            changedOnLabel
                        }
                    }
                };
            });
        }
    }
}
