/*
 * Chooses a background colour resource for either a warranty card approval status or a work order
 * segment status, depending on the binding parameter. Both paths turn the status into a resource
 * key and look it up in the application resources. They fall back to a transparent colour when the
 * key is missing.
 */
using System;
using System.Globalization;
using QuadaFen.Consts;

using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class StatusBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strResource;

            // The parameter must be a string or null; null or any other text takes the work order
            // path.
            if ((string)parameter == "WarrantyCard")
            {
                if (value != null)
                {
                    // Text that does not parse leaves result at 0, which lands in the pending
                    // default, the same key a null value gets. Only 50 and 60 pick other keys.
                    int.TryParse(value.ToString(), out var result);
                    switch (result)
                    {
                        case 50:
                            strResource = "StatusRejectedBackgroundColor";
                            break;
                        case 60:
                            strResource = "StatusApprovedBackgroundColor";
                            break;
                        default:
                            strResource = "StatusPendingBackgroundColor";
                            break;
                    }
                }
                else
                {
                    strResource = "StatusPendingBackgroundColor";
                }

                // TryGetValue leaves obj null for a missing key, which becomes transparent.
                Application.Current.Resources.TryGetValue(strResource, out var obj);
                return obj ?? Color.Transparent;
            }
            else
            {
                // The value must be a boxed int; a null or a boxed long throws at the unboxing
                // cast. An int with no named case, or a named status not listed below, gets the
                // default key.
                switch ((WORD_WorkOrderSegmentStatus)(int)value)
                {
                    case WORD_WorkOrderSegmentStatus.ToBeDispatched:
                        strResource = "WOStatusToBeDispatchedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.Rejected:
                        strResource = "WOStatusRejectedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.ToBeExecuted:
                        strResource = "WOStatusToBeExecutedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.ToBeArrived:
                        strResource = "WOStatusToBeArrivedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.Arrived:
                        strResource = "WOStatusArrivedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.TemporaryLeft:
                        strResource = "WOStatusTemporaryLeftBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.TemporaryFinished:
                        strResource = "WOStatusTemporaryFinishedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.Finished:
                        strResource = "WOStatusFinishedBackgroundColor";
                        break;
                    case WORD_WorkOrderSegmentStatus.Completed:
                        strResource = "WOStatusCompletedBackgroundColor";
                        break;
                    default:
                        strResource = "WOStatusDefaultBackgroundColor";
                        break;
                }

                // Both paths fall back to transparent rather than to black as the equipment
                // converters do.
                Application.Current.Resources.TryGetValue(strResource, out var obj);
                return obj ?? Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
