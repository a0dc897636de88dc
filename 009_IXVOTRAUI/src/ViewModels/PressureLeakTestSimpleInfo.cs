/*
 * A lightweight list entry for a stored test, with a checkbox state, plus converters to and from
 * the database summary row. Parse copies the row's fields and formats its ticks as local time
 * without seconds; any exception yields null. GetDBTestSimpleInfo builds a summary row from a
 * caller-supplied id and a save info. That row also carries the model and serial number, which the
 * list entry itself does not keep.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.DataCenter.Data.DB;
using Xmas12.OS;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureLeakTestSimpleInfo : ObservableObject
    {
        /// <summary>
        /// Id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public long ExecuteDateTimeTicks { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public string ExecuteDateTime { get; set; }

        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool _IsChecked=false;
        /// <summary>
        /// The only property here that raises change notifications, so only selection changes
        /// update the view.
        /// </summary>
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked,value);
        }

        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="dbTestSimpleInfo"></param>
        /// <returns></returns>
        public static PressureLeakTestSimpleInfo? Parse(DBPressureLeakTestSimpleInfo dbTestSimpleInfo)
        {
            try
            {
                PressureLeakTestSimpleInfo r = new PressureLeakTestSimpleInfo();
                r.ID=dbTestSimpleInfo.ID;
                r.Name=dbTestSimpleInfo.Name;
                r.Operator = dbTestSimpleInfo.Operator;
                r.ExecuteDateTimeTicks=dbTestSimpleInfo.ExecuteDateTimeTicks;
                // The raw ticks are kept alongside this display text, which drops the seconds.
                r.ExecuteDateTime=DateTimeHelper.Format_Local_WithoutSecond(dbTestSimpleInfo.ExecuteDateTimeTicks);
                return r;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The id comes from the caller rather than being generated here.
        /// </summary>
        public static DBPressureLeakTestSimpleInfo? GetDBTestSimpleInfo(string id,PressureLeakSaveInfo saveInfo)
        {
            try
            {
                DBPressureLeakTestSimpleInfo r = new DBPressureLeakTestSimpleInfo();
                r.ID=id;
                r.Name=saveInfo.Name;
                r.Operator = saveInfo.Operator;
                // Stores the ticks of ExecuteDateTime, which PressureLeakSaveInfo initializes from
                // UTC. Parse later turns these ticks into local display text.
                r.ExecuteDateTimeTicks = saveInfo.ExecuteDateTime.Ticks;
                r.Model=saveInfo.Model;
                r.SN=saveInfo.SN;
                return r;
            }
            catch
            {
                return null;
            }
        }
    }
}
