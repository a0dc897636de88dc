/*
 * Holds a short summary of a saved pressure-switch test for list display. Only IsChecked raises
 * change notifications; the other properties are plain. Parse builds the summary from a database
 * record and formats the ticks as local time without seconds. GetDBTestSimpleInfo builds a
 * database record from an ID and save info. Both return null instead of throwing, so callers must
 * check the result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.DataCenter.Data.DB;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关测试简略信息
    /// </summary>
    public class PressureSwitchTestSimpleInfo : ObservableObject
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Operator { get; set; }

        /// <summary>
        /// The raw ticks are kept alongside the formatted text in ExecuteDateTime.
        /// </summary>
        public long ExecuteDateTimeTicks { get; set; }

        public string ExecuteDateTime { get; set; }

        /// <summary>
        /// Raises change notification so list check boxes stay in sync with this flag.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                SetProperty<bool>(ref _IsChecked, value, nameof(IsChecked));
            }
        }

        private bool _IsChecked = false;

        #region 静态方法

        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="dbTestSimpleInfo"></param>
        /// <returns></returns>
        public static PressureSwitchTestSimpleInfo Parse(DBPressureSwitchTestSimpleInfo dbTestSimpleInfo)
        {
            // Any exception, including the one from a null record, results in null.
            try
            {
                PressureSwitchTestSimpleInfo info = new PressureSwitchTestSimpleInfo();
                info.ID = dbTestSimpleInfo.ID;
                info.Name = dbTestSimpleInfo.Name;
                info.Operator = dbTestSimpleInfo.Operator;
                info.ExecuteDateTimeTicks = dbTestSimpleInfo.ExecuteDateTimeTicks;
                // The formatted text drops seconds, so ExecuteDateTimeTicks is the only exact time
                // kept.
                info.ExecuteDateTime = Xmas12.OS.DateTimeHelper.Format_Local_WithoutSecond(dbTestSimpleInfo.ExecuteDateTimeTicks);
                return info;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取ID，name，operator，executeDateTimeTicks，Model，SN组成的对象
        /// </summary>
        /// <returns></returns>
        public static DBPressureSwitchTestSimpleInfo GetDBTestSimpleInfo(string id, PressureSwitchSaveInfo saveInfo)
        {
            // A null saveInfo makes the property reads throw, and the method then returns null.
            try
            {
                // Model and SN go into the database record, but Parse does not copy them back
                // because this class has no such fields.
                DBPressureSwitchTestSimpleInfo dbTestSimpleInfo = new DBPressureSwitchTestSimpleInfo()
                {
                    ID = id,
                    Name = saveInfo.Name,
                    Operator = saveInfo.Operator,
                    ExecuteDateTimeTicks = saveInfo.ExecuteDateTime.Ticks,
                    Model = saveInfo.Model,
                    SN = saveInfo.SN
                };
                return dbTestSimpleInfo;
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
