/*
 * Collects the details a user enters on first login. Two multi-select pickers have their checked
 * items flattened into comma-joined id and name strings. Assigning JobTitleList runs LoadJobTitle,
 * which also sets DepartmentRequired from the chosen job titles. Assigning
 * OperatableDepartmentList runs LoadOperatableDepartment. Only these setters recompute the joined
 * values, so the values reflect each item's IsChecked as it stands when the list is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadaFen.Models
{
    public class FirstLoginInfo : ObservableObject
    {
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public string OperatableDepartment { get; set; }
        public string NationCode { get; set; }
        public string ProvinceId { get; set; }
        public string CityId { get; set; }
        public string CountyId { get; set; }
        public string DetailAddress { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }

        private FullyObservableCollection<MultPickerItem> jobTitleList = new FullyObservableCollection<MultPickerItem>();
        public FullyObservableCollection<MultPickerItem> JobTitleList
        {
            get => jobTitleList;
            set
            {
                SetProperty(ref jobTitleList, value);
                // Runs even when SetProperty skips an unchanged instance, so reassigning the same
                // list recomputes the id, name and DepartmentRequired.
                LoadJobTitle();
            }

        }

        private string jobTitleId;
        public string JobTitleId
        {
            get => jobTitleId;
            set
            {
                SetProperty(ref jobTitleId, value);
            }
        }

        private string jobTitleName;
        public string JobTitleName
        {
            get => jobTitleName;
            set
            {
                SetProperty(ref jobTitleName, value);
            }
        }
        private void LoadJobTitle()
        {
            // Ids and names are joined in list order from the same filter, so the nth id lines up
            // with the nth name; for example, with items "5" and "12" checked, JobTitleId becomes
            // "5,12".
            JobTitleId = string.Join(",", JobTitleList.Where(a => a.IsChecked).Select(a => a.Id));
            JobTitleName = string.Join(",", JobTitleList.Where(a => a.IsChecked).Select(a => a.Text));

            // With nothing checked, the joined string is empty, giving an empty list and
            // DepartmentRequired false. Split is skipped here because splitting "" would yield one
            // empty entry.
            var jobTitleIds = string.IsNullOrEmpty(JobTitleId) ? new List<string>() : JobTitleId.Split(',').ToList();
            // Contains compares whole ids, so "5,12" matches "5" and gives true, while a lone
            // checked "50" does not match "5".
            DepartmentRequired = jobTitleIds.Contains("5") ||//銷售
                                 jobTitleIds.Contains("7") ||//維修技術人員
                                 jobTitleIds.Contains("10") ||//销售人员
                                 jobTitleIds.Contains("26") ||//售前工程师
                                 jobTitleIds.Contains("27") ||//数字化使用工程师
                                 jobTitleIds.Contains("34");//业务数字化专家
        }

        /// <summary>
        /// Set only by LoadJobTitle in this class.
        /// </summary>
        private bool departmentRequired;
        public bool DepartmentRequired
        {
            get => departmentRequired;
            set
            {
                SetProperty(ref departmentRequired, value);
            }
        }

        private FullyObservableCollection<MultPickerItem> operatableDepartmentList = new FullyObservableCollection<MultPickerItem>();
        public FullyObservableCollection<MultPickerItem> OperatableDepartmentList
        {
            get => operatableDepartmentList;
            set
            {
                SetProperty(ref operatableDepartmentList, value);
                LoadOperatableDepartment();
            }

        }

        private string operatableDepartmentId;
        public string OperatableDepartmentId
        {
            get => operatableDepartmentId;
            set
            {
                SetProperty(ref operatableDepartmentId, value);
            }
        }

        private string operatableDepartmentName;
        public string OperatableDepartmentName
        {
            get => operatableDepartmentName;
            set
            {
                SetProperty(ref operatableDepartmentName, value);
            }
        }
        private void LoadOperatableDepartment()
        {
            // Same joining as LoadJobTitle but with no derived flag; with nothing checked, both
            // strings become empty.
            OperatableDepartmentId = string.Join(",", OperatableDepartmentList.Where(a => a.IsChecked).Select(a => a.Id));
            OperatableDepartmentName = string.Join(",", OperatableDepartmentList.Where(a => a.IsChecked).Select(a => a.Text));
        }

    }
}
