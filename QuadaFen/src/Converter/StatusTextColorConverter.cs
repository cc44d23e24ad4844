/*
 * Maps a status value to a text Color, looked up by key in the application resources, and falls
 * back to black when the key is absent. The parameter picks the scheme: the string "WarrantyCard"
 * reads the value as a numeric warranty status, and anything else treats it as a work-order
 * segment status.
 */
using QuadaFen.Resources;
using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class StatusTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object stringResource;

            // A parameter that is not a string makes this cast throw InvalidCastException; a null
            // parameter goes on to the work-order branch.
            if ((string)parameter == "WarrantyCard")
            {
                string statusTextColor;
                if (value != null)
                {
                    // If parsing fails, statusId stays 0 and falls to pending; for example, "60"
                    // gives approved and "55" gives pending.
                    int.TryParse(value.ToString(), out int statusId);
                    switch (statusId)
                    {
                        case 50:
                            statusTextColor = "StatusRejectedTextColor";
                            break;
                        case 60:
                            statusTextColor = "StatusApprovedTextColor";
                            break;
                        default:
                            statusTextColor = "StatusPendingTextColor";
                            break;
                    }
                }
                else
                {
                    // A null value is shown as pending as well.
                    statusTextColor = "StatusPendingTextColor";
                }

                Application.Current.Resources.TryGetValue(statusTextColor, out stringResource);
                // A missing key yields black; a resource that exists but is not a Color would
                // throw on the cast.
                return stringResource == null ? Color.Black : (Color)stringResource;
            }

            string resourceKey;
            if (value != null)
            {
                // The value must be a boxed segment status, or a boxed value of the enum's
                // underlying type; a string or any other type throws here.
                switch ((Consts.WORD_WorkOrderSegmentStatus)value)
                {
                    case Consts.WORD_WorkOrderSegmentStatus.ToBeDispatched:
                        resourceKey = "WOStatusToBeDispatchedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.Rejected:
                        resourceKey = "WOStatusRejectedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.ToBeExecuted:
                        resourceKey = "WOStatusToBeExecutedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.ToBeArrived:
                        resourceKey = "WOStatusToBeArrivedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.Arrived:
                        resourceKey = "WOStatusArrivedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.TemporaryLeft:
                        resourceKey = "WOStatusTemporaryLeftTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.TemporaryFinished:
                        resourceKey = "WOStatusTemporaryFinishedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.Finished:
                        resourceKey = "WOStatusFinishedTextColor";
                        break;
                    case Consts.WORD_WorkOrderSegmentStatus.Completed:
                        resourceKey = "WOStatusCompletedTextColor";
                        break;
                    default:
                        // Statuses without a case of their own share the default key.
                        resourceKey = "WOStatusDefaultTextColor";
                        break;
                }
            }
            else
            {
                // Null uses the same default key as an unlisted status.
                resourceKey = "WOStatusDefaultTextColor";
            }

            Application.Current.Resources.TryGetValue(resourceKey, out stringResource);
            return stringResource == null ? Color.Black : (Color)stringResource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; converting back throws.
            throw new NotImplementedException();
        }
    }
}
