/*
 * Reads every calibration record of one type from the module API at construction and turns each
 * into a CalibrationRecordInfo that carries its parsed points and styling based on its position in
 * the list. The role sets the manufacturer flag that is passed both when records are read and when
 * they are deleted. Clicking a record opens the detail window only for self-calibration records,
 * the same condition that shows the right arrow. Deleting asks for confirmation, then removes the
 * module's records of this type and empties the displayed collection.
 */
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    //-------------------------------------------------------
    //校准记录ViewModel:校准显示及转到下一详情页
    //-------------------------------------------------------
    public class CalibrationRecordDisplayViewModel : WindowViewModelBase
    {
        #region Properties
        private NngCalibrationRole _Role;
        /// <summary>
        /// True for every role except User; DeleteRecords passes it to the module API.
        /// </summary>
        private bool isMfr;
        private CalibrationRecordType _RecodType;

        //记录界面数据集合
        private ObservableCollection<CalibrationRecordInfo> _CalibrationRecordInfos;
        public ObservableCollection<CalibrationRecordInfo> CalibrationRecordInfos { get => _CalibrationRecordInfos; set => SetProperty(ref _CalibrationRecordInfos, value); }

        private bool _IsShowRightArrow;
        public bool IsShowRightArrow { get => _IsShowRightArrow; set => SetProperty(ref _IsShowRightArrow, value); }
        #endregion

        #region Command
        /// <summary>
        /// 校准记录查看
        /// </summary>
        public ICommand CheckRecordInfoCommand { get; private set; }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand { get; private set; }
        #endregion

        public CalibrationRecordDisplayViewModel(CalibrationRecordType recodType, NngCalibrationRole Role)
        {
            _Role = Role;
            _RecodType = recodType;
            // The arrow appears only for self-calibration records, which are also the only ones
            // CheckRecordInfo opens.
            IsShowRightArrow = _RecodType == CalibrationRecordType.SelfCalibration;
            isMfr = _Role != NngCalibrationRole.User;
            // The generic relay command passes the clicked record to CheckRecordInfo as its
            // parameter.
            CheckRecordInfoCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<CalibrationRecordInfo>(CheckRecordInfo);
            DeleteCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(DeleteRecords);
            // Runs last, after _Role and _RecodType are set, because InitRecordInfos reads _Role.
            InitRecordInfos(recodType);
        }

        private void DeleteRecords()
        {
            LanguageResource lanRessource = LanguageHelper.LanguageResource as LanguageResource;
            QuestionDialog dialog = new QuestionDialog((string)lanRessource["Tip"], (string)lanRessource["SureDeleteAllRecords"], "", "");

            // ShowDialog returns bool?, and only an explicit true deletes; any other way of
            // closing the dialog keeps the records.
            bool? res = dialog.ShowDialog();

            if (res == true)
            {
                ModuleAPI.DeleteCalibrationRecords(isMfr, _RecodType);
                // The displayed list is emptied in place rather than read again from the module.
                CalibrationRecordInfos.Clear();
            }
        }

        /// <summary>
        /// 读取记录
        /// </summary>
        /// <param name="recodType"></param>
        private void InitRecordInfos(CalibrationRecordType recodType)
        {
            // Same rule as the isMfr field: any role other than User reads the manufacturer
            // records.
            bool isMfr = _Role != NngCalibrationRole.User;
            var cul = new NngCalibrationRecordType() { IsMfr = isMfr, Value = recodType };
            NngCalibrationRecords records = ModuleAPI.ReadCalibrationRecords(cul);
            var host = IXVOTRA.NngClient.API.SystemAPI.GetProductInfo();

            var hostSN = host.Host.SN.Length == 0 ? "MPC" : host.Host.SN;

            // A new collection is assigned through the property, so the binding receives change
            // notification and shows only the records read now.
            CalibrationRecordInfos = new ObservableCollection<CalibrationRecordInfo>();

            LanguageResource lanRessource = LanguageHelper.LanguageResource as LanguageResource;
            for (int i = 0; i < records.CalRecords.Count; i++)
            {
                CalibrationRecordInfo info = new CalibrationRecordInfo();
                var record = records.CalRecords[i];

                info.CalibrationDate = record.CalibrationDate;
                // The ID text is the localized "Module" string followed by the record ID in
                // parentheses; ID 3 gives that word plus " (3)".
                info.ID = lanRessource["Module"] + " (" + record.ID + ")";
                info.RecordInfo = record.Name;

                info.CalibrationPoints = new ObservableCollection<CalibrationRecordData>();

                //模仿发布器界面最后一个不加分割线
                info.IsShowSplitOffline = i != records.CalRecords.Count - 1;

                // Position sets the rounded corners. With three records: the first gets "5,5,0,0",
                // the middle "0,0,0,0" and the last "0,0,5,5" with no divider. A single record
                // takes only the i == 0 branch, so it gets "5,5,0,0", and its divider is already
                // hidden by the check above because it is also the last item.
                if (i == 0)
                    info.StrCornerRadius = "5,5,0,0";
                else if (i == records.CalRecords.Count - 1)
                {
                    info.IsShowSplitOffline = false;
                    info.StrCornerRadius = "0,0,5,5";
                }
                else
                {
                    info.StrCornerRadius = "0,0,0,0";
                }

                if (record.CalibrationValues != null)
                {
                    foreach (var data in record.CalibrationValues)
                    {
                        // A point is skipped if either text fails to parse in the invariant culture,
                        // so a record can show fewer points than it stores. Null CalibrationValues
                        // leaves the list empty.
                        if (double.TryParse(data.StandardValues, NumberStyles.Float, CultureInfo.InvariantCulture, out double standardpoint) && double.TryParse(data.IndicatingValues, NumberStyles.Float, CultureInfo.InvariantCulture, out double iniictingpoint))
                        {
                            info.CalibrationPoints.Add(new CalibrationRecordData(standardpoint, iniictingpoint));
                        }
                    }

                }
                // Records are added in the order the module returns them, so the corner and
                // divider choices above match the displayed order.
                CalibrationRecordInfos.Add(info);
            }
        }

        /// <summary>
        /// 查看校准记录详情
        /// </summary>
        /// <param name="obj"></param>
        private void CheckRecordInfo(CalibrationRecordInfo obj)
        {
            // For other record types, clicking does nothing.
            if (_RecodType == CalibrationRecordType.SelfCalibration)
            {
                // The window is modal and receives the same CalibrationRecordInfo instance that is
                // shown in the list.
                CalibrationRecordDatasWindow win = new CalibrationRecordDatasWindow(obj);
                win.ShowDialog();
            }
        }
    }
}
