/*
 * Turns a work-order segment status into localized display text. The converter parameter acts only
 * as a switch: when it is null the generic status names are used, and when it is any non-null
 * value four statuses (to be arrived, arrived, temporary left and finished) use the executing
 * wording instead. Null or an unlisted status yields an empty string, and converting back throws.
 */
using QuadaFen.Resources;
using System;
using Xamarin.Forms;
using QuadaFen.Consts;

namespace QuadaFen.Converter
{
    public class WorkOrderStatusNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var returnText = string.Empty;

            if (value != null)
            {
                // The value must be a boxed status, or a boxed value of the enum's underlying
                // type; other types throw InvalidCastException.
                switch ((WORD_WorkOrderSegmentStatus)value)
                {
                    case WORD_WorkOrderSegmentStatus.ToBeDispatched:
                        returnText = AppResources.WorkOrderStatusToBeDispatched;
                        break;
                    case WORD_WorkOrderSegmentStatus.Rejected:
                        returnText = AppResources.WorkOrderStatusRejected;
                        break;
                    case WORD_WorkOrderSegmentStatus.ToBeExecuted:
                        returnText = AppResources.WorkOrderStatusToBeExecuted;
                        break;
                    case WORD_WorkOrderSegmentStatus.ToBeArrived:
                        // Only null counts as absent, so even an empty string or false as the
                        // parameter selects the executing text.
                        returnText = parameter == null ? AppResources.WorkOrderStatusToBeArrived : AppResources.ExecutingSetoff;
                        break;
                    case WORD_WorkOrderSegmentStatus.Arrived:
                        returnText = parameter == null ? AppResources.WorkOrderStatusArrived : AppResources.ExecutingArrived;
                        break;
                    case WORD_WorkOrderSegmentStatus.TemporaryLeft:
                        returnText = parameter == null ? AppResources.WorkOrderStatusTemporaryLeft : AppResources.ExecutingLeft;
                        break;
                    case WORD_WorkOrderSegmentStatus.TemporaryFinished:
                        // Temporary finished, like to be dispatched, rejected, to be executed and
                        // completed, ignores the parameter.
                        returnText = AppResources.WorkOrderStatusTemporaryFinished;
                        break;
                    case WORD_WorkOrderSegmentStatus.Finished:
                        returnText = parameter == null ? AppResources.WorkOrderStatusFinished : AppResources.ExecutingFinished;
                        break;
                    case WORD_WorkOrderSegmentStatus.Completed:
                        returnText = AppResources.WorkOrderStatusCompleted;
                        break;
                    default:
                        // Unlisted statuses keep the empty default.
                        break;
                }
            }

            return returnText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
