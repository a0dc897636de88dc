/*
 * Shows controller board live data as named groups of key/value readings, with a detail list for
 * the selected group. The constructor starts the board live data stream and subscribes to
 * LiveDataReceived. While DataList is empty, a frame creates one group per non-empty category,
 * selects the first group and copies its items into ItemDataList. Later frames only overwrite
 * values in existing groups by group name and key, then copy the selected group's values into the
 * detail list. GoBack and GoHomepage stop the stream and unsubscribe before navigating.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVOTRA.UI.ViewModels
{
    public class ControlRealTimeStatusViewModel : WindowViewModelBase
    {
        #region 命令
        /// <summary>
        /// The parameter is a group from DataList; Click selects it and rebuilds the detail list
        /// from it.
        /// </summary>
        public IRelayCommand<ControlRealTimeStatusViewModel.ControlData> ClickCommand
        {
            get;
            private set;
        }
        #endregion

        #region 属性
        /// <summary>
        /// Each group's fixed English name is also the lookup key that UpdateItemValue uses, so the
        /// names in AddControlInfos and UpdateControlInfos must match.
        /// </summary>
        public ObservableCollection<ControlData> DataList
        {
            get => _DataList;
            set
            {
                SetProperty(ref _DataList, value);
            }
        }
        private ObservableCollection<ControlData> _DataList = new ObservableCollection<ControlData>();

        /// <summary>
        /// Holds new KeyValue copies, not the group's own objects, so it is refreshed separately by
        /// key in UpdateControlInfos.
        /// </summary>
        public ObservableCollection<KeyValue> ItemDataList
        {
            get => _ItemDataList;
            set
            {
                SetProperty(ref _ItemDataList, value);
            }
        }
        private ObservableCollection<KeyValue> _ItemDataList = new ObservableCollection<KeyValue>();
        #endregion

        public ControlRealTimeStatusViewModel()
        {
            ClickCommand = new RelayCommand<ControlData>(Click);

            // The stream and the subscription stay active until GoBack or GoHomepage undoes both.
            ControllerAPI.StartBoardLiveData();

            DataList.Clear();
            ControllerAPI.LiveDataReceived += ControllerAPI_LiveDataReceived;
        }

        /// <summary>
        /// Only BoardLiveData is used; the rest of the LiveData frame is ignored here.
        /// </summary>
        private void ControllerAPI_LiveDataReceived(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            RefreshControlInfos(liveData.BoardLiveData);
        }

        #region 方法
        /// <summary>
        /// 刷新模块信息
        /// </summary>
        private void RefreshControlInfos(BoardLiveData boardLiveData)
        {
            // Null board data is ignored. DataList.Count chooses between building and updating, so
            // groups come only from the first frame that has at least one non-empty category.
            if (boardLiveData != null)
            {
                if (DataList.Count > 0)
                {
                    UpdateControlInfos(boardLiveData);
                }
                else
                {
                    AddControlInfos(boardLiveData);
                }
            }
        }

        /// <summary>
        /// 添加控制板信息
        /// </summary>
        /// <param name="boardLiveData"></param>
        private void AddControlInfos(BoardLiveData boardLiveData)
        {
            // A null or empty category gets no group, and later frames only update, so it never
            // appears. For example, a first frame with only BaseData and VoltageData gives two
            // groups, and later TemperatureData readings find no group and are dropped.
            if (boardLiveData.BaseData != null && boardLiveData.BaseData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Base Data",
                };
                foreach (var item in boardLiveData.BaseData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                // The group is filled off the collection and then added through Dispatcher.Invoke,
                // so the collection change is raised on the UI thread.
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            if (boardLiveData.CalibrationData != null && boardLiveData.CalibrationData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Calibration Data",
                };
                foreach (var item in boardLiveData.CalibrationData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            if (boardLiveData.VoltageData != null && boardLiveData.VoltageData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Voltage Data",
                };
                foreach (var item in boardLiveData.VoltageData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            if (boardLiveData.TemperatureData != null && boardLiveData.TemperatureData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Temperature Data",
                };
                foreach (var item in boardLiveData.TemperatureData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            if (boardLiveData.CurrentData != null && boardLiveData.CurrentData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Current Data",
                };
                foreach (var item in boardLiveData.CurrentData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            if (boardLiveData.CtrlInformationData != null && boardLiveData.CtrlInformationData.Count > 0)
            {
                ControlData controlData = new ControlData()
                {
                    Name = "Control Information Data",
                };
                foreach (var item in boardLiveData.CtrlInformationData)
                {
                    controlData.ItemList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    DataList.Add(controlData);
                });
            }

            // The first group is selected by default, and its items are copied into the detail
            // list.
            if(DataList.Count > 0)
            {
                DataList[0].IsSelected = true;
                App.Current.Dispatcher.Invoke(() =>
                {
                    ItemDataList.Clear();
                    foreach (var item in DataList[0].ItemList)
                    {
                        ItemDataList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
                    }
                });
            }
        }

        /// <summary>
        /// 更新控制板信息
        /// </summary>
        /// <param name="boardLiveData"></param>
        private void UpdateControlInfos(BoardLiveData boardLiveData)
        {
            if (boardLiveData.BaseData != null && boardLiveData.BaseData.Count > 0)
            {
                foreach (var item in boardLiveData.BaseData)
                {
                    // Finds the group by name and the item by key, then overwrites Value. Readings
                    // whose group or key was not created from the first frame are skipped.
                    UpdateItemValue("Base Data", item.Key, item.Value);
                }
            }

            if (boardLiveData.CalibrationData != null && boardLiveData.CalibrationData.Count > 0)
            {
                foreach (var item in boardLiveData.CalibrationData)
                {
                    UpdateItemValue("Calibration Data", item.Key, item.Value);
                }
            }

            if (boardLiveData.VoltageData != null && boardLiveData.VoltageData.Count > 0)
            {
                foreach (var item in boardLiveData.VoltageData)
                {
                    UpdateItemValue("Voltage Data", item.Key, item.Value);
                }
            }

            if (boardLiveData.TemperatureData != null && boardLiveData.TemperatureData.Count > 0)
            {
                foreach (var item in boardLiveData.TemperatureData)
                {
                    UpdateItemValue("Temperature Data", item.Key, item.Value);
                }
            }

            if (boardLiveData.CurrentData != null && boardLiveData.CurrentData.Count > 0)
            {
                foreach (var item in boardLiveData.CurrentData)
                {
                    UpdateItemValue("Current Data", item.Key, item.Value);
                }
            }

            if (boardLiveData.CtrlInformationData != null && boardLiveData.CtrlInformationData.Count > 0)
            {
                foreach (var item in boardLiveData.CtrlInformationData)
                {
                    UpdateItemValue("Control Information Data", item.Key, item.Value);
                }
            }

            // Copies values only for the selected group. Matching uses string.Equals, which is
            // ordinal and case-sensitive, and the first item with a given key wins. Keys missing
            // from ItemDataList are skipped.
            foreach(var item in DataList)
            {
                if (item.IsSelected)
                {
                    foreach(var itemKeyValue in item.ItemList)
                    {
                        if (ItemDataList.FirstOrDefault(y => string.Equals(y.Key, itemKeyValue.Key)) != null)
                            ItemDataList.FirstOrDefault(y => string.Equals(y.Key, itemKeyValue.Key)).Value = itemKeyValue.Value;
                    }
                }
            }
        }

        private void UpdateItemValue(string groupName, string key, string value)
        {
            // The null-conditional makes a missing group or key give null instead of throwing. For
            // example, ("Voltage Data", "V1") finds that group, then its first item keyed "V1".
            var keyValue = DataList.FirstOrDefault(x => string.Equals(x.Name, groupName))?.ItemList.FirstOrDefault(y => string.Equals(y.Key, key));
            if (keyValue != null) keyValue.Value = value;
        }

        /// <summary>
        /// 单击
        /// </summary>
        private void Click(ControlData controlData)
        {
            // Selection is by name, so any groups that share the clicked group's name would all
            // become selected.
            foreach (var item in DataList)
            {
                if (string.Equals(item.Name, controlData.Name)) item.IsSelected = true;
                else item.IsSelected = false;
            }

            // The list is rebuilt with copies, so later value updates depend on key matching in
            // UpdateControlInfos.
            ItemDataList.Clear();
            foreach (var item in controlData.ItemList)
            {
                ItemDataList.Add(new KeyValue() { Key = item.Key, Value = item.Value });
            }
        }
        #endregion

        #region 页面翻转
        public override void GoBack()
        {
            // Unsubscribing before navigation stops frames from reaching this view model after it
            // is left.
            ControllerAPI.StopBoardLiveData();
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            base.GoBack();
        }

        public override void GoHomepage()
        {
            ControllerAPI.StopBoardLiveData();
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            base.GoHomepage();
        }
        #endregion

        /// <summary>
        /// IsSelected raises change notifications for the view. ItemList is a plain List, so its
        /// contents are set on the first frame and later changes arrive through each KeyValue.
        /// </summary>
        public class ControlData : ObservableObject
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string Name
            {
                get => _Name;
                set
                {
                    SetProperty(ref _Name, value);
                }
            }
            private string _Name = string.Empty;

            /// <summary>
            /// 键值对
            /// </summary>
            public List<KeyValue> ItemList
            {
                get => _ItemList;
                set => SetProperty(ref _ItemList, value);
            }
            private List<KeyValue> _ItemList = new List<KeyValue>();

            public bool IsSelected
            {
                get => _IsSelected;
                set => SetProperty(ref _IsSelected, value);
            }
            private bool _IsSelected = false;
        }

        /// <summary>
        /// Value raises PropertyChanged, so in-place updates from later frames show without
        /// rebuilding either list.
        /// </summary>
        public class KeyValue : ObservableObject
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string Key
            {
                get => _Key;
                set
                {
                    SetProperty(ref _Key, value);
                }
            }
            private string _Key = string.Empty;

            /// <summary>
            /// 值
            /// </summary>
            public string Value
            {
                get => _Value;
                set
                {
                    SetProperty(ref _Value, value);
                }
            }
            private string _Value = string.Empty;
        }
    }
}
