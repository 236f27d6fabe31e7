/*
 * Lets the user pick a receiving city from a ZIP code, for the "other" receiving entry. On a
 * button click, the ZIP text is matched against ZIP ranges in the shared FIPS table. The matches
 * are stored in the view model's lookups under ALLMULTICITYFROMTB_FIPSREC and shown in a
 * single-selection popup. A confirmed choice is written to CityZipReceivingLookupValue. Unlike the
 * EMS control, the dash is removed inside FillLookupZip rather than in the click handler.
 */
using System.Windows.Controls;
using System.Linq;
using System.Data;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Presentation.UserControls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using pelsaZo;
using pelsaZo.UserControlModel;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReceivingOtherViewControl.xaml
    /// </summary>
    public partial class ReceivingOtherViewControl : UserControl
    {
        public ReceivingOtherViewControl()
        {
            InitializeComponent();
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           ReferringReceivingViewModel reviewModel = this.DataContext as ReferringReceivingViewModel;
           if (reviewModel != null)
           {               
                // The whole trimmed text is passed on; FillLookupZip removes any +4 suffix.
                var cityLookups = FillLookupZip(this.txtZip.Text.Trim());
                reviewModel.Lookups.SetValue<ObservableCollection<object>>("ALLMULTICITYFROMTB_FIPSREC", cityLookups);
                RegularPopupWindow regularPopupWindow = new RegularPopupWindow();
                var activeWindow = OptiMobileContext.Current.ActiveWindow;
                // The popup is owned by the active window only if that window is active; otherwise
                // it has no owner.
                regularPopupWindow.Owner = activeWindow != null && activeWindow.IsActive ? activeWindow : null;
                regularPopupWindow.DataContext = new PopupDataContext
                {
                    List = cityLookups,
                    DisplayMember = "Display",
                    ValueMember = "Value",
                    Value = null,
                    SelectionType = SelectionMode.Single,
                    Title = "Zip"
                };
                // Events are hooked once DataContext is set, before the modal dialog opens.
                regularPopupWindow.HookEvents();
                // Only a true result assigns the city; cancelling keeps the previous value.
                if ((bool)regularPopupWindow.ShowDialog())
                {
                    reviewModel.CityZipReceivingLookupValue = ((regularPopupWindow.DataContext as PopupDataContext).Value) as LookupValue;
                }
           }
        }

        private ObservableCollection<object> FillLookupZip(string zip)
        {
            ObservableCollection<object> coll = new ObservableCollection<object>();
            // For "54321-0001", z[0] is "54321", and that part alone becomes the search value.
            string[] z = zip.Split(new char[] { '-' }); 
             decimal zipCode = z[0].GetDecimal();
            // A ZIP that converts to zero skips the table scan and gives an empty list.
            if (zipCode != decimal.Zero)
            {
                var result = OptiMobileContext.Current.TbfipsDataTable.Select().Where(r =>
                {
                    string lowZip = r["ZIP_CODE"].ToSafeString().Replace("-", "");
                    // The high end replaces the low ZIP's last digits with the range digits. For
                    // "54000" with range "5" that is "5400" plus "5", giving "54005", so the row
                    // spans 54000 to 54005.
                    string highZip = lowZip.Substring(0, lowZip.Length - r["ZIP_CODE_RANGE"].ToSafeString().Length) + r["ZIP_CODE_RANGE"].ToSafeString();
                    // Without a positive, non-empty range the row matches only its own ZIP.
                    return zipCode >= lowZip.GetDecimal() && zipCode <= (r["ZIP_CODE_RANGE"].GetDecimal() > decimal.Zero && r["ZIP_CODE_RANGE"].ToSafeString().Length > 0 ? highZip.GetDecimal() : lowZip.GetDecimal());
                }).ToArray();
                if (result != null && result.Length > 0)
                {
                    // Results are listed in order of city name.
                    result.OrderBy(t => t["NAME"]).ForEach(r =>
                                                           {
                                                               // Shown as name, county, state and five-character
                                                               // ZIP; format index 3 (county) comes second.
                                                               string c = string.Format("{0}, {3}, {1} {2}", r["NAME"].ToSafeString(), r["STATE_ABBR"].ToSafeString(), r["ZIP_CODE"].GetDecimal().ToFiveCharZip(), r["CO_NAME"].ToSafeString());
                                                               // The value kept for the selection is the city name
                                                               // alone.
                                                               coll.Add(new pelsaZo.Domain.LookupValue { Display = c, Value = r["NAME"] });
                                                           });
                }
            }
            return coll;
        }
    }
}
