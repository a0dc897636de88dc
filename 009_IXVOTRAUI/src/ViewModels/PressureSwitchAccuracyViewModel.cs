/*
 * Builds the list of pressure-switch accuracy choices: fixed values from a constant table,
 * followed by editable custom values read from a persisted store. Clicking an item stores it in
 * SelectedAccuracy and closes the window with a true result, so the opener can read the choice.
 * Editing an item opens a numeric keyboard limited to 0–100 %. The parsed value is written into
 * the model, and every custom entry is copied back into the store in list order before saving. The
 * constructor must load the store before building the list, because the list reads its custom
 * values from it.
 */
using Framework;
using MaterialDesignThemes.Wpf;
using IXVOTRA.Common.Enum;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Windows.Automation.Provider;
using System.Windows.Input;
using MaterialDesignThemesBase;
using IXVOTRA.UI.MasterStyle;
using CommunityToolkit.Mvvm.ComponentModel;
using MessageBox = System.Windows.MessageBox;



namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关精度界面的视图模型
    /// </summary>
    public class PressureSwitchAccuracyViewModel : WindowViewModelBase
    {
        #region property

        public ICommand EditCustomAccuracyCommand { get; private set; }
        public ICommand ItemClickCommand { get; private set; }

        public ObservableCollection<PressureSwitchAccuracyModel> AccuracyList
        {
            get { return _AccuracyList; }
            set
            {
                SetProperty<ObservableCollection<PressureSwitchAccuracyModel>>(ref _AccuracyList, value, nameof(AccuracyList));
            }
        }
        /// <summary>
        /// This empty collection is only a placeholder; InitAccuracyList replaces it in the
        /// constructor.
        /// </summary>
        private ObservableCollection<PressureSwitchAccuracyModel> _AccuracyList = new ObservableCollection<PressureSwitchAccuracyModel>();

        public PressureSwitchAccuracyModel SelectedAccuracy
        {
            get { return _SelectedAccuracy; }
            set { SetProperty<PressureSwitchAccuracyModel>(ref _SelectedAccuracy, value); }
        }
        private PressureSwitchAccuracyModel _SelectedAccuracy;
        #endregion

        #region private field

        /// <summary>
        /// The length of this array decides how many custom entries appear in the list and how many
        /// slots SaveCustomAccuracy writes back.
        /// </summary>
        private PressureSwitchCustomAccuracy _CustomAccuracy;
        #endregion


        #region action
        public PressureSwitchAccuracyViewModel()
        {
            EditCustomAccuracyCommand = new RelayCommand<PressureSwitchAccuracyModel>(EditCustomAccuracy);
            this.ItemClickCommand = new RelayCommand<PressureSwitchAccuracyModel>(ItemClick);
            // This call must come before InitAccuracyList, which enumerates
            // _CustomAccuracy.CustomAccuracies and would fail on a null store.
            LoadCustomAccuracy();
            InitAccuracyList();
        }

        #region private method

        /// <summary>
        /// 编辑不确定度数值
        /// </summary>
        /// <param name="accuracyModel">指定一个不确定度</param>
        private void EditCustomAccuracy(PressureSwitchAccuracyModel accuracyModel)
        {
            string unitNum;
            // A NaN accuracy starts the keyboard with an empty field instead of showing the text
            // of NaN.
            if (double.IsNaN(accuracyModel.Accuracy)) unitNum = string.Empty;
            else unitNum = accuracyModel.AccuracyStr;

            DigitalKeyboard windowDigital = new DigitalKeyboard(
                Configuration.LanguageHelper.LanguageResource["Custom"] as string,
                new ValueRangeType(0, 100, " %", false, false), unitNum, 3);

            bool? result = windowDigital.ShowDialog();
            if (result == true && result.Value)
            {
                // Text that does not parse leaves both the model and the store unchanged.
                if (double.TryParse(windowDigital.ReturnValue, out double val))
                {
                    accuracyModel.Accuracy = val;
                    SaveCustomAccuracy();
                }
            }
        }

        /// <summary>
        /// 点击每项选中并关闭
        /// </summary>
        /// <param name="accuracyModel"></param>
        private void ItemClick(PressureSwitchAccuracyModel accuracyModel)
        {
            this.SelectedAccuracy = accuracyModel;
            // A true result tells the opener that SelectedAccuracy holds the clicked item.
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// 加载自定义不确定度
        /// </summary>
        private void LoadCustomAccuracy()
        {
            _CustomAccuracy = PressureSwitchCustomAccuracy.Load();
        }

        /// <summary>
        /// 保存自定义不确定度
        /// </summary>
        private void SaveCustomAccuracy()
        {
            // With no stored slots there is nothing to map, so the save is skipped entirely.
            if (_CustomAccuracy.CustomAccuracies.Length == 0) return;
            // Custom models are matched to store slots by their order in the list. For example,
            // with two slots and custom items A then B after the fixed ones, A goes to slot 0 and
            // B to slot 1; any further custom items are ignored by the break.
            int i = 0;
            foreach (PressureSwitchAccuracyModel model in AccuracyList)
            {
                if (model.IsCustom)
                {
                    _CustomAccuracy.CustomAccuracies[i] = model.Accuracy;
                    i++;
                    if (i >= _CustomAccuracy.CustomAccuracies.Length) break;
                }
            }
            _CustomAccuracy.Save();
        }

        /// <summary>
        /// 将数据转换成模型并添加到界面列表中
        /// </summary>
        private void InitAccuracyList()
        {
            // Assigning through the setter raises change notification for the new collection.
            // Fixed entries come first and custom entries last, which is the order
            // SaveCustomAccuracy relies on.
            AccuracyList = new ObservableCollection<PressureSwitchAccuracyModel>();

            foreach (double accuracy in PressureSwitchConstant.PRESSURE_SWITCH__ACCURACIES)
            {
                AccuracyList.Add(new PressureSwitchAccuracyModel(accuracy, false));
            }
            foreach (double accuracy in _CustomAccuracy.CustomAccuracies)
            {
                AccuracyList.Add(new PressureSwitchAccuracyModel(accuracy, true));
            }
        }
        #endregion
        #endregion
    }
}
