/*
 * Normalizes a work-order type label, given in either of two languages, to the matching localized
 * AppResources text. Each case pairs two spellings of one type, so data in either language gives
 * the same display string. Null maps to the None text, while a non-null label with no match gives
 * an empty string; converting back throws.
 */
using QuadaFen.Resources;
using System;
using Xamarin.Forms;

namespace QuadaFen.Converter
{
    public class WorkOrderTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var returnText = "";

            if (value != null)
            {
                // Matching uses ToString and an exact, case-sensitive comparison, so extra spaces
                // or different casing fall through to the default; for example, "Repairing"
                // matches but "repairing" does not.
                switch (value.ToString())
                {
                    //咨询工单
                    case "业务咨询":
                    case "Consulting Order":
                        returnText = AppResources.ConsultingOrder;
                        break;
                    //投诉工单
                    case "投诉抱怨":
                    case "Complaint Order":
                        returnText = AppResources.ComplaintOrder;
                        break;
                    //定保
                    case "定期保养":
                    case "Regular Maintenance":
                        returnText = AppResources.RegularMaintenance;
                        break;
                    //商机工单
                    case "商机工单":
                    // The English label is matched exactly as spelled here, so the data must use
                    // this same spelling.
                    case "Busness Opportunity":
                        returnText = AppResources.BusnessOpportunity;
                        break;
                    //维修工单
                    case "故障报修":
                    case "Repairing":
                        returnText = AppResources.Repairing;
                        break;
                    //批量整改
                    case "批量整改":
                    case "Batch Rectify":
                        returnText = AppResources.BatchRectify;
                        break;
                    //0小时交机服务
                    case "0小时交机服务":
                    case "0 hour delivery service":
                        returnText = AppResources.ZeroHourDeliveryService;
                        break;
                    //样机报修
                    case "样机报修":
                    case "Sample Repairing":
                        // Both sample repair labels map to the PrototypeRepair resource.
                        returnText = AppResources.PrototypeRepair;
                        break;
                    //无
                    case "无":
                    case "None":
                        returnText = AppResources.None;
                        break;
                    default:
                        // Unmatched labels return the empty string, unlike null, which returns
                        // None.
                        break;
                }
            }
            else
            {
                returnText = AppResources.None;
            }

            return returnText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
