/*
 * Builds the calibration menu as a set of tiles, shows them six per page and opens the window each
 * tile stands for. RefreshShowContent fills the complete tile list into AllDatas.
 * RefreshShowDataList then replaces SystemShowSettings with the slice for PagingConfig.PageNumber.
 * The paging callback and the flip commands change the page number and rebuild that slice. Click
 * dispatches on each tile's SettingPageCommand. The liquid source and valve entries then choose a
 * window from the board type reported in live data.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using System.Windows.Input;
using LH = Configuration.LanguageHelper;
using IXVOTRA.NngClient.API.Module;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemCalibrationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Role handed to every calibration window opened from this page.
        /// </summary>
        NngCalibrationRole _Role;

        public ICommand ClickCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        /// <summary>
        /// Complete tile list; SystemShowSettings holds only the current page of it.
        /// </summary>
        private ObservableCollection<ShowSetting> _AllDatas;
        public ObservableCollection<ShowSetting> AllDatas
        {
            get { return _AllDatas; }
            set { SetProperty(ref _AllDatas, value); }
        }

        private ObservableCollection<ShowSetting> _SystemShowSettings;

        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set { SetProperty(ref _SystemShowSettings, value); }
        }

        private PagingConfig _PagingConfig;

        public PagingConfig PagingConfig
        {
            get { return _PagingConfig; }
            set { SetProperty(ref _PagingConfig, value); }
        }



        public SystemCalibrationViewModel(NngCalibrationRole role)
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            _Role = role;
            // Starts on page 1 with six items per page. The callback stores the page chosen in the
            // paging control and rebuilds the visible slice; it runs only after construction, once
            // PagingConfig is assigned.
            PagingConfig = new PagingConfig(1, 6, (int pageIndex) =>
            {
                PagingConfig.PageNumber = pageIndex;
                RefreshShowDataList();
            });
            RefreshShowContent();
        }
        //Refresh data
        private void RefreshShowContent()
        {
            var resource = LanguageHelper.LanguageResource;
            // Filled with every tile first, then copied into AllDatas and replaced by the current
            // page's slice.
            SystemShowSettings = new ObservableCollection<ShowSetting>();


            SystemShowSettings.Add(new ShowSetting()
            {
                Name = resource["PressureModuleCalibration"],
                Icon = "Calibration_Module_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenSystemCalibration_PressureModuleCalibration
            });
            // The liquid and gas tiles differ only in label and share one command, so Click treats
            // them alike. The window opened is decided later from the live board type, not from
            // IsLiquidControl.
            if (ControllerAPI.IsLiquidControl)
            {
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = resource["LiquidSourceModuleCalibration"],
                    Icon = "Calibration_LiquidSource_DrawingImage",
                    SettingPageCommand = SettingPageCommand.OpenSystemCalibration_LiquidSourceModuleCalibration
                });
            } 
            else
            {
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = resource["GasSourceModuleCalibration"],
                    Icon = "Calibration_LiquidSource_DrawingImage",
                    SettingPageCommand = SettingPageCommand.OpenSystemCalibration_LiquidSourceModuleCalibration
                });
            }
            SystemShowSettings.Add(new ShowSetting()
            {
                Name = resource["ValvesSelfCalibration"],
                Icon = "Calibration_self_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenSystemCalibration_ValvesSelfCalibration
            });


            SystemShowSettings.Add(new ShowSetting()
            {
                Name = resource["CalibrationRecord"],
                Icon = "Calibration_ExpiredRemind_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord
            });

            SystemShowSettings.Add(new ShowSetting()
            {
                Name = resource["CalibrationOverdueRemind"],
                Icon = "Calibration_Record_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationOverdueRemind
            });

            // PageCount rounds up, so five tiles at six per page give one page; the page number is
            // clamped to never exceed PageCount.
            AllDatas = new ObservableCollection<ShowSetting>(SystemShowSettings);
            PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / PagingConfig.ItemsCountPerPage);
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            RefreshShowDataList();
        }
        /// <summary>
        /// Same paging steps as the end of RefreshShowContent, applied to a given list.
        /// </summary>
        private void RefreshData(List<ShowSetting> showSettings)
        {

            AllDatas = new ObservableCollection<ShowSetting>(showSettings);
            PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / PagingConfig.ItemsCountPerPage);
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            RefreshShowDataList();
        }

        private void RefreshShowDataList()
        {

            List<ShowSetting> dataList = new List<ShowSetting>();

            // take is an exclusive end index, not a count: on page 2 with six per page, indices 6
            // to 11 are kept.
            int skip = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int take = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < AllDatas.Count; i++)
            {
                if (skip <= i && i < take)
                {
                    dataList.Add(AllDatas[i]);
                }
            }

            SystemShowSettings = new ObservableCollection<ShowSetting>(dataList);
        }

        /// <summary>
        /// A tile whose command is not listed does nothing.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenSystemCalibration_LiquidSourceModuleCalibration:
                    OpenLiquidSourceModuleCalibration();
                    break;
                case SettingPageCommand.OpenSystemCalibration_ValvesSelfCalibration:
                    OpenValvesSelfCalibration();
                    break;
                case SettingPageCommand.OpenSystemCalibration_PressureModuleCalibration:
                    OpenPressureModuleCalibration();
                    break;
                case SettingPageCommand.OpenSystemCalibration_CalibrationRecord:
                    OpenCalibrationRecord();
                    break;
                case SettingPageCommand.OpenSystemCalibration_CalibrationOverdueRemind:
                    OpenCalibrationOverdueRemind();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Wraps from page 1 to the last page; with a single page it stays on 1 and refreshes.
        /// </summary>
        private void SlideFlipUp()
        {
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber--;
                RefreshShowDataList();
            }

        }
        /// <summary>
        /// Wraps from the last page back to page 1; with a single page it stays on 1 and refreshes.
        /// </summary>
        private void SlideFlipDown()
        {
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber++;
                RefreshShowDataList();
            }
        }

        private void OpenCalibrationOverdueRemind()
        {
            CalibrationRemindWindow remind = new CalibrationRemindWindow();
            remind.ShowDialog();
        }

        private void OpenCalibrationRecord()
        {
            CalibrationRecordWindow window = new CalibrationRecordWindow(_Role);
            window.ShowDialog();
        }

        private void OpenPressureModuleCalibration()
        {
            PressureModuleCalibrartionWindow boardType = new PressureModuleCalibrartionWindow(_Role);
            boardType.ShowDialog();
        }

        /// <summary>
        /// Liquid boards open SelfCalibrationWindow in liquid source mode with the flag false;
        /// every other board type opens the gas source calibration window.
        /// </summary>
        private void OpenLiquidSourceModuleCalibration()
        {
            var liveData = ControllerAPI.GetLiveData();
            var boardType = liveData.BoardType;
            if (boardType == ControllerBoardType.Liquid)
            {
                SelfCalibrationWindow self = new SelfCalibrationWindow(false, _Role);
                self.ShowDialog();
            }
            else
            {
                GasSourceModuleCalibrationWindow g = new GasSourceModuleCalibrationWindow(_Role);
                g.ShowDialog();
            }
        }
        /// <summary>
        /// Liquid boards open SelfCalibrationWindow in valve self-calibration mode with the flag
        /// true, and gas boards open GasAutoCalibrationWindow; any other board type opens nothing.
        /// </summary>
        private void OpenValvesSelfCalibration()
        {

            var liveData = ControllerAPI.GetLiveData();
            var boardType = liveData.BoardType;
            if (boardType == ControllerBoardType.Liquid)
            {
                SelfCalibrationWindow self = new SelfCalibrationWindow(true, _Role);
                self.ShowDialog();
            }
            else if (boardType == ControllerBoardType.Gas)
            {
                GasAutoCalibrationWindow g = new GasAutoCalibrationWindow(_Role);
                g.ShowDialog();
            }
        }
    }
}
