/*
 * Lets the user choose a receiving EMS city from a ZIP code. On a button click, the ZIP typed in
 * the text box is matched against the shared FIPS table on OptiMobileContext.Current. The matches
 * are stored in the view model's lookups under ALLMULTICITYFROMTB_FIPS and offered in a
 * single-selection popup. When the popup returns true, the chosen LookupValue is written to
 * ReceivingEmsCityValue. Nothing happens unless DataContext is a ReferringReceivingViewModel.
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
using pelsaZo.UserControlModel;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReceivingEMSViewControl.xaml
    /// </summary>
    public partial class ReceivingEMSViewControl : UserControl
    {
        public ReceivingEMSViewControl()
        {
            InitializeComponent();
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ReferringReceivingViewModel reviewModel = this.DataContext as ReferringReceivingViewModel;
            if (reviewModel != null)
            {
                // Only the part before the first dash is searched, so "12345-6789" is looked up as
                // 12345.
                var zipSplitdash = this.txtZip.Text.Trim().Split(new char[] { '-' });
                var cityLookups = FillLookupZip(zipSplitdash[0]);
                // The same collection is stored in the lookups and shown in the popup.
                reviewModel.Lookups.SetValue<ObservableCollection<object>>("ALLMULTICITYFROMTB_FIPS", cityLookups);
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
                // Events are hooked after DataContext is set, before the dialog opens.
                regularPopupWindow.HookEvents();
                // ShowDialog returns a nullable bool; on false the city value is left unchanged.
                if ((bool)regularPopupWindow.ShowDialog())
                {
                    // The popup writes the chosen item into its PopupDataContext.Value, and that
                    // value is read back here.
                    reviewModel.ReceivingEmsCityValue = ((regularPopupWindow.DataContext as PopupDataContext).Value) as LookupValue;
                }
            }
        }

        private ObservableCollection<object> FillLookupZip(string zip)
        {
            ObservableCollection<object> coll = new ObservableCollection<object>();
            decimal zipCode = zip.GetDecimal();
            // If the ZIP converts to zero, no rows are searched and an empty collection is
            // returned.
            if (zipCode != decimal.Zero)
            {
                var result = OptiMobileContext.Current.TbfipsDataTable.Select().Where(r =>
                {
                    string lowZip = r["ZIP_CODE"].ToSafeString().Replace("-", "");
                    // The upper bound keeps the leading digits of the low ZIP and puts the range
                    // digits at the end. For ZIP_CODE "12300" and ZIP_CODE_RANGE "99", that is
                    // "123" plus "99", giving "12399", so the row covers 12300 to 12399.
                    string highZip = lowZip.Substring(0, lowZip.Length - r["ZIP_CODE_RANGE"].ToSafeString().Length) + r["ZIP_CODE_RANGE"].ToSafeString();
                    // If the range is empty or not above zero, the upper bound equals the low ZIP,
                    // so only an exact match passes.
                    return zipCode >= lowZip.GetDecimal() && zipCode <= (r["ZIP_CODE_RANGE"].GetDecimal() > decimal.Zero && r["ZIP_CODE_RANGE"].ToSafeString().Length > 0 ? highZip.GetDecimal() : lowZip.GetDecimal());
                }).ToArray();
                if (result != null && result.Length > 0)
                {
                    // Matches are listed alphabetically by city name.
                    result.OrderBy(t => t["NAME"]).ForEach(r =>
                                                           {
                                                               // Shown as name, county, state and five-character
                                                               // ZIP. The format indexes put CO_NAME (index 3)
                                                               // second.
                                                               string c = string.Format("{0}, {3}, {1} {2}", r["NAME"].ToSafeString(), r["STATE_ABBR"].ToSafeString(), r["ZIP_CODE"].GetDecimal().ToFiveCharZip(), r["CO_NAME"].ToSafeString());
                                                               // Only the city name is stored as the value; the
                                                               // display text is for the list alone.
                                                               coll.Add(new pelsaZo.Domain.LookupValue { Display = c, Value = r["NAME"] });
                                                           });
                }
            }
            return coll;
        }
    }
}
