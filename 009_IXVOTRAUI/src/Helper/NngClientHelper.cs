/*
 * Builds the display list of extended readings, up to four, from the device's control and measure
 * entries, and merges it into an observable collection in place. GetExtendInfoList keeps only
 * checked entries and gives each type a short name, a localized full name and a fixed rank. It
 * sorts them with ExtendInfoCompare. It then updates existing items of matching Type, removes
 * items whose Type is gone, and inserts new ones at their rank through AddExtendInfoBySortIndex.
 * GetValueColor picks the value text color from the alarm flag and the current theme. Existing
 * items are updated rather than replaced, so objects already in the collection keep their
 * identity.
 */
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.Model;
using Model = IXVOTRA.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xmas12.OS;
using Xmas12.Log;

namespace IXVOTRA.UI.Helper
{
    public class NngClientHelper
    {
        public static void GetExtendInfoList(ObservableCollection<Model.ExtendInfo> ExtendInfoList, List<NngClient.Model.ExtendInfo> controlExtendInfoList, List<NngClient.Model.ExtendInfo> measureExtendInfoList)
        {
            // Control entries come first, then measure entries, in a new list, so neither input
            // list is changed.
            List<NngClient.Model.ExtendInfo> controlExtendInfoList1 = new List<NngClient.Model.ExtendInfo>(controlExtendInfoList);
            controlExtendInfoList1.AddRange(measureExtendInfoList);

            List<Model.ExtendInfo> extendInfoList = new List<Model.ExtendInfo>();
            LanguageResource lr = LanguageHelper.LanguageResource;
            for (int i = 0; i < controlExtendInfoList1.Count; i++)
            {
                // Unchecked entries are skipped and do not count toward the four-item limit.
                if (!controlExtendInfoList1[i].IsChecked)
                    continue;

                string name = "";
                string fullName = "";
                int sortIndex = 0;
                // Each type gets a short label, that label plus localized text in parentheses, and
                // a fixed rank. For example, MinValue ranks 1 and MaxValue 2, so Min is placed
                // ahead of Max. A type not listed here keeps empty names and rank 0.
                switch (controlExtendInfoList1[i].Type)
                {
                    case ExtendInfoType.MaxValue:
                        name = "Max";
                        fullName = name + " (" + lr["RunningInfo_Max"] + ")";
                        sortIndex = 2;
                        break;
                    case ExtendInfoType.MinValue:
                        name = "Min";
                        fullName = name + " (" + lr["RunningInfo_Min"] + ")";
                        sortIndex = 1;
                        break;
                    case ExtendInfoType.Average:
                        name = "Avg";
                        fullName = name + " (" + lr["RunningInfo_Avg"] + ")";
                        sortIndex = 3;
                        break;
                    case ExtendInfoType.ChangeRate:
                        name = "Rate";
                        fullName = name + " (" + lr["RunningInfo_Rate"] + ")";
                        sortIndex = 5;
                        break;
                    case ExtendInfoType.PeakToPeak:
                        name = "P-P";
                        fullName = name + " (" + lr["RunningInfo_PP"] + ")";
                        sortIndex = 4;
                        break;
                    case ExtendInfoType.Accumulator:
                        name = "Ac";
                        fullName = name + " (" + lr["RunningInfo_Ac"] + ")";
                        sortIndex = 6;
                        break;
                    case ExtendInfoType.Int:
                        name = "Int";
                        fullName = name + " (" + lr["RunningInfo_Int"] + ")";
                        sortIndex = 7;
                        break;
                    case ExtendInfoType.S1:
                        name = "S1";
                        fullName = name + " (" + lr["RunningInfo_S1"] + ")";
                        sortIndex = 8;
                        break;
                    case ExtendInfoType.S2:
                        name = "S2";
                        fullName = name + " (" + lr["RunningInfo_S2"] + ")";
                        sortIndex = 9;
                        break;
                    case ExtendInfoType.Pin:
                        name = "Pin";
                        fullName = name + " (" + lr["RunningInfo_Pin"] + ")";
                        sortIndex = 10;
                        break;
                    case ExtendInfoType.Pctl:
                        name = "Pctl";
                        fullName = name + " (" + lr["RunningInfo_Pctl"] + ")";
                        sortIndex = 11;
                        break;
                    case ExtendInfoType.IPMH:
                        name = "HPM";
                        fullName = name + " (" + lr["RunningInfo_IPMH"] + ")";
                        sortIndex = 12;
                        break;
                    case ExtendInfoType.IPML:
                        name = "LPM";
                        fullName = name + " (" + lr["RunningInfo_IPML"] + ")";
                        sortIndex = 13;
                        break;
                    case ExtendInfoType.PistonPosition:
                        name = "Piston";
                        fullName = name + " (" + lr["RunningInfo_Piston"] + ")";
                        sortIndex = 15;
                        break;
                    case ExtendInfoType.Ext:
                        name = "Ext";
                        fullName = name + " (" + lr["RunningInfo_Ext"] + ")";
                        sortIndex = 18;
                        break;
                    case ExtendInfoType.Baro:
                        name = "Baro";
                        fullName = name + " (" + lr["RunningInfo_Baro"] + ")";
                        sortIndex = 17;
                        break;
                    case ExtendInfoType.Switch:
                        name = "Switch";
                        fullName = name + " (" + lr["RunningInfo_Switch"] + ")";
                        sortIndex = 16;
                        break;
                }
                // The value color is resolved here from the entry's alarm flag and the theme in
                // effect at this moment.
                extendInfoList.Add(new Model.ExtendInfo() {
                    Type = controlExtendInfoList1[i].Type,
                    Name = name,
                    FullName = fullName,
                    Unit = controlExtendInfoList1[i].UnitText,
                    Value = controlExtendInfoList1[i].ValueText,
                    IsChecked = controlExtendInfoList1[i].IsChecked,
                    IsHaveSwitch = controlExtendInfoList1[i].VisibleIcon,
                    IsOpen = controlExtendInfoList1[i].IsOn,
                    SwitchOpenValue = controlExtendInfoList1[i].SwitchOpenValueText,
                    SwitchCloseValue = controlExtendInfoList1[i].SwitchCloseValueText,
                    SortIndex= sortIndex,
                    ValueColor= GetValueColor(controlExtendInfoList1[i].IsAlarm)
                });
                // Only the first four checked entries in input order are taken, before any
                // sorting. A fifth checked entry is dropped even when its rank is lower than
                // theirs.
                if (extendInfoList.Count == 4)
                {
                    break;
                }
            }
            extendInfoList.Sort(new ExtendInfoCompare());
            if (ExtendInfoList != null)
            {
                // Walks backwards so that removing an item does not shift indices still to be
                // visited. An item whose Type appears in the new list has its fields overwritten
                // and its border turned on. An item with no match is removed.
                for (int i = ExtendInfoList.Count - 1; i >= 0; i--)
                {
                    bool isHave = false;
                    foreach (var item in extendInfoList)
                    {
                        if (ExtendInfoList[i].Type == item.Type)
                        {
                            ExtendInfoList[i].Name = item.Name;
                            ExtendInfoList[i].FullName = item.FullName;
                            ExtendInfoList[i].Unit = item.Unit;
                            ExtendInfoList[i].Value = item.Value;
                            ExtendInfoList[i].ValueColor = item.ValueColor;
                            ExtendInfoList[i].IsOpen = item.IsOpen;
                            ExtendInfoList[i].SwitchOpenValue = item.SwitchOpenValue;
                            ExtendInfoList[i].SwitchCloseValue = item.SwitchCloseValue;
                            ExtendInfoList[i].IsChecked= item.IsChecked;
                            ExtendInfoList[i].SortIndex = item.SortIndex;          
                            ExtendInfoList[i].IsShowBorder = true;
                            isHave = true;
                        }
                    }
                    if (!isHave)
                    {
                        ExtendInfoList.Remove(ExtendInfoList[i]);
                    }
                }
                // Types not yet in the collection are inserted by rank, so a collection already in
                // rank order stays in rank order.
                foreach (var item in extendInfoList)
                {
                    bool isHave = false;
                    foreach (var item2 in ExtendInfoList)
                    {
                        if (item2.Type == item.Type)
                        {
                            isHave = true;
                        }
                    }
                    if (!isHave)
                    {
                        AddExtendInfoBySortIndex(ExtendInfoList, item);
                    }
                }
            }
            else
            {
                // With no target collection, a fresh one is built from the sorted list, so the
                // border step below has items to work on.
                ExtendInfoList = new ObservableCollection<Model.ExtendInfo>(extendInfoList);
            }
            // The last item's border is hidden. Matched items had theirs turned on above.
            if(ExtendInfoList.Count >0)
                ExtendInfoList[ExtendInfoList.Count - 1].IsShowBorder = false;
        }
        /// <summary>
        /// 描述信息：按照顺序插入扩展信息
        /// </summary>
        private static void AddExtendInfoBySortIndex(ObservableCollection<Model.ExtendInfo> ExtendInfoList, Model.ExtendInfo extendInfo)
        {
            // Inserts before the first item whose rank is greater than or equal to the new rank,
            // and appends if there is none. Example: with ranks [1,3,5] and a new rank 4, the
            // index is 2, giving [1,3,4,5]. On an empty collection the loop never runs and the
            // item is inserted at 0.
            int insetIndex = 0;
            for (int i = 0; i < ExtendInfoList.Count; i++)
            {
                if (ExtendInfoList[i].SortIndex >= extendInfo.SortIndex)
                {
                    insetIndex = i;
                    break;
                }
                else
                {
                    if (i == ExtendInfoList.Count - 1)
                    {
                        ExtendInfoList.Add(extendInfo);
                        return;
                    }

                }
            }
            ExtendInfoList.Insert(insetIndex, extendInfo);
        }

        /// <summary>
        /// 描述信息：获取扩展项目数值颜色
        /// </summary>
        private static string GetValueColor(bool isAlarm)
        {
            // Alarm values are red in both themes. Other values are light gray on the dark theme
            // and dark gray otherwise; this initial value is always overwritten.
            string value = "#333333";
            if (UserConfig.Instance.Theme == ThemeType.Dark)
            {
                value= isAlarm ? "#FF0000" : "#CCCCCC";
            }
            else
            {
                value = isAlarm ? "#FF0000" : "#333333";
            }
            return value;
        }
    }
}
